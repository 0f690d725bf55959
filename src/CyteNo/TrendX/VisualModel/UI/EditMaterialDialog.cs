/*
 * Edits the material of the elements currently selected in the model. On load it runs a get
 * operation over the selection, chosen by UIType, and opens the page for the material type it
 * reports when that type is singular. It then refreshes every page with that operation and shows
 * the preview. On OK it validates the input and builds a set operation from the checked page. It
 * applies that operation to the selection inside a model edit, so a failure discards the edit and
 * rethrows.
 */
using System;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed class EditMaterialDialog : MaterialDialog
    {
        public EditMaterialDialog(MaterialUIType uiType,
            CommandManager commandManager) :
            base(uiType, commandManager)
        {
            // The base constructor subscribed its own Loaded handler first, so the title and
            // preview setup run before this handler.
            this.Loaded += this_Loaded;
            this.okButton.Click += this.okButton_Click;
        }

        ///
        /// this.Loaded
        ///
        private void this_Loaded(object sender,
            System.Windows.RoutedEventArgs e)
        {
            GetMaterialElementOperation materialOperation = null;

            // For a UIType matching neither case the operation stays null, and the singular check
            // below skips page preselection.
            switch (this.UIType)
            {
                case MaterialUIType.Material3D:
                    materialOperation = new GetMaterial3DElementOperation(false);

                    break;

                case MaterialUIType.Material2D:
                    materialOperation = new GetMaterial2DElementOperation(false);

                    break;
            }

            // Runs the get operation over the selection, so its MaterialType and CreateMaterial
            // reflect the selected elements.
            this.Model.OperateSelections(false, materialOperation);

            MaterialDialogPage selectedPage = null;

            /// 選択された要素のマテリアルの型
            if (materialOperation != null &&
                materialOperation.MaterialType.IsSingular)
            {
                /// 見つける
                ///
                selectedPage = this.GetPage(
                    materialOperation.MaterialType.SingularValue);

                // The page starts with a material built from the selection rather than one filled
                // in from the command parameter.
                selectedPage.Material = materialOperation.CreateMaterial();
            }

            // Pages are refreshed before SelectPage, because Update suppresses preview redraws and
            // SelectPage then draws the preview once from the filled pages.
            this.Update(materialOperation, false);
            this.SelectPage(selectedPage);

            /// キーボードフォーカスの初期位置
            ///
            System.Windows.Controls.RadioButton radioButton =
                this.GetRadioButton(selectedPage ?? this.MaterialPages[0]);

            /// フォーカスを当てる
            ///
            radioButton.Focus();
        }

        ///
        /// okButton.Click
        ///
        private void okButton_Click(object sender,
            System.Windows.RoutedEventArgs e)
        {
            // On failed validation the handler returns and the dialog stays open.
            if (!CyteNo.TrendX.Controls.ValidationCheckHelper.
                Validate(this, true))
            {
                return;
            }

            MaterialDialogPage page = this.SelectedPage;

            // With no radio button checked there is nothing to apply, so the dialog stays open.
            if (page == null)
            {
                return;
            }

            Material material = page.Material;

            // A null material gives a null type, which is passed on to the set operation
            // unchanged.
            System.Type materialType = (material != null) ? material.GetType() : null;
            SetMaterialElementOperationContent operationContent =
                page.CreateSetElementOperationContent();
            SetMaterialElementOperation materialOperation = null;

            switch (this.UIType)
            {
                case MaterialUIType.Material3D:
                    materialOperation = new SetMaterial3DElementOperation(
                        materialType, operationContent);

                    break;

                case MaterialUIType.Material2D:
                    materialOperation = new SetMaterial2DElementOperation(
                        materialType, operationContent);

                    break;
            }

            if (materialOperation == null)
            {
                return;
            }

            // Everything the set operation changes is grouped into one model edit, labelled with
            // the dialog title.
            this.Model.BeginEdit(this.Title);

            try
            {
                bool operated = this.Model.OperateSelections(
                    true, materialOperation);

                // Commands are refreshed only when the operation reports that it changed
                // something.
                if (operated)
                {
                    this.CommandManager.RefreshCommand();
                }

            }
            catch
            {
                // The edit is discarded and the exception rethrown, and EndEdit in the finally
                // block still closes the edit.
                this.Model.DiscardEdit();

                throw;
            }
            finally
            {
                this.Model.EndEdit();
            }

            // Reached only after a successful apply; this closes the dialog with a true result.
            this.DialogResult = true;
        }
    }
}
