/*
 * Chooses a material to store in the CommandSupport's MaterialParameter and leaves the model's
 * elements unchanged. On load it opens the page for the material type last held in that parameter
 * for the current UIType. On OK it writes the checked page's material back into the 2D or 3D slot.
 */
using System;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements;

namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed class InputMaterialDialog : MaterialDialog
    {
        public InputMaterialDialog(MaterialUIType uiType,
            CommandManager commandManager) :
            base(uiType, commandManager)
        {
            this.Loaded += this_Loaded;
            this.okButton.Click += this.okButton_Click;
        }

        ///
        /// this.Loaded
        ///
        private void this_Loaded(object sender,
            System.Windows.RoutedEventArgs e)
        {
            MaterialCommandParameter materialParameter =
                this.CommandSupport.MaterialParameter;
            System.Type materialType = null;

            // A UIType matching neither case leaves the type null.
            switch (this.UIType)
            {
                case MaterialUIType.Material2D:
                    materialType = materialParameter.MaterialType2D;

                    break;

                case MaterialUIType.Material3D:
                    materialType = materialParameter.MaterialType3D;

                    break;
            }

            // A null type falls back to the first page added.
            MaterialDialogPage selectedPage = this.GetPage(materialType);

            // There is no selection to read, so pages get a null operation, and empty pages are
            // filled from the command parameter by the base Update.
            this.Update(null, false);
            this.SelectPage(selectedPage);

            /// キーボードフォーカスの初期位置
            ///
            System.Windows.Controls.RadioButton radioButton =
                this.GetRadioButton(selectedPage);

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
            if (!CyteNo.TrendX.Controls.ValidationCheckHelper.
                Validate(this, true))
            {
                return;
            }

            MaterialCommandParameter materialParameter =
                this.CommandSupport.MaterialParameter;
            MaterialDialogPage page = this.SelectedPage;
            Material material = page.Material;

            // A UIType matching neither case leaves the parameter unchanged, but the dialog still
            // closes with a true result.
            switch (this.UIType)
            {
                case MaterialUIType.Material2D:
                    materialParameter.SetMaterial2D(material);

                    break;

                case MaterialUIType.Material3D:
                    materialParameter.SetMaterial3D(material);

                    break;
            }

            this.DialogResult = true;
        }
    }
}
