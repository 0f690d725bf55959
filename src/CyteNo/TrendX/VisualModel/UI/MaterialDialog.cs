/*
 * Provides the shared base for the material dialogs. It holds one page per material type, and each
 * page is paired with a radio button through their Tag properties. Only the page of the checked
 * button is visible, and the preview shows that page's material. Pages come in through AddPage;
 * subclasses then call Update to fill and refresh every page and SelectPage to show one page and
 * redraw the preview. The updating flag holds back preview redraws while pages refresh. The
 * collection button lets the user pick a material from a separate dialog and routes it to the page
 * of its type.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements;

namespace CyteNo.TrendX.VisualModel.UI
{
    public abstract partial class MaterialDialog
    {
        private readonly MaterialUIType uiType;
        private readonly CommandManager commandManager;

        /// <summary>
        /// The list keeps AddPage order; index 0 is the fallback page for a null type.
        /// </summary>
        private readonly System.Collections.Generic.List<MaterialDialogPage> materialPages =
            new System.Collections.Generic.List<MaterialDialogPage>();

        /// <summary>
        /// This flag is true only while Update(operation, updatesAll) runs, and UpdatePreview
        /// returns early while it is set.
        /// </summary>
        private bool updating;

        protected MaterialDialog(MaterialUIType uiType, CommandManager commandManager)
        {
            this.InitializeComponent();

            this.uiType = uiType;
            // This must be assigned before the notation call below, which reads Model through the
            // command manager.
            this.commandManager = commandManager;

            /// 記法を設定
            ///
            CyteNo.TrendX.Data.NotationManager.UI.NotationUIService.SetNotationManager(
                this, this.Model.NotationManager);

            /// 表示
            ///
            Loaded += this_Loaded;
        }

        protected MaterialUIType UIType
        {
            get { return this.uiType; }
        }

        protected CommandManager CommandManager
        {
            get { return this.commandManager; }
        }

        protected CommandSupport CommandSupport
        {
            // The support object is looked up from the command manager on every access rather than
            // cached.
            get { return this.CommandManager.GetSupport<CommandSupport>(); }
        }

        protected Model Model
        {
            get { return this.CommandManager.Model; }
        }

        protected List<MaterialDialogPage> MaterialPages
        {
            get { return this.materialPages; }
        }

        protected MaterialDialogPage SelectedPage
        {
            get
            {
                // The cast assumes every child of the grid is a RadioButton; AddPage adds only
                // those. The first checked button wins, and null is returned when none is checked.
                foreach (System.Windows.Controls.RadioButton
                    radioButton in this.uniformGrid.Children)
                {
                    if (radioButton.IsChecked == true)
                    {
                        return this.GetPage(radioButton);
                    }
                }

                return null;
            }
        }

        protected System.Windows.Controls.RadioButton
            GetRadioButton(MaterialDialogPage page)
        {
            // AddPage stores the button in the page's Tag, so this cast fails for a page that was
            // never added.
            return (System.Windows.Controls.RadioButton)page.Tag;
        }

        protected MaterialDialogPage GetPage(
            System.Windows.Controls.RadioButton radioButton)
        {
            return (MaterialDialogPage)radioButton.Tag;
        }
        protected MaterialDialogPage GetPage(System.Type materialType)
        {
            if (materialType == null)
            {
                // A null type means no material, so the first page stands in.
                return this.MaterialPages[0];
            }

            foreach (MaterialDialogPage page in this.MaterialPages)
            {
                // The types are compared exactly, so a subclass of a page's MaterialType does not
                // match and yields null.
                if (page.MaterialType == materialType)
                {
                    return page;
                }
            }

            return null;
        }

        ///
        /// ページの追加
        ///
        public void AddPage(MaterialDialogPage page)
        {
            System.Windows.Controls.RadioButton radioButton =
                new System.Windows.Controls.RadioButton();

            radioButton.Content = page.Header;
            radioButton.Tag = page;
            radioButton.Click += this.materialTypeRadioButton_Click;

            // Setup runs before the page joins the visual tree, and every page starts hidden until
            // SelectPage shows one.
            page.Setup(this, this.UIType, this.CommandManager);
            page.Tag = radioButton;
            page.Visibility = System.Windows.Visibility.Hidden;

            this.materialPages.Add(page);

            this.uniformGrid.Children.Add(radioButton);
            this.grid.Children.Add(page);

            // The column count is the ceiling of count / 4, which keeps the grid at four rows or
            // fewer. For example, 5 buttons give (5 + 3) / 4 = 2 columns, and 9 buttons give 3
            // columns.
            int columns = (this.uniformGrid.Children.Count + 4 - 1) / 4;

            // The property is set only when the value changes, which avoids a relayout on every
            // add.
            if (this.uniformGrid.Columns != columns)
            {
                this.uniformGrid.Columns = columns;
            }
        }

        ///
        /// ページの選択
        ///
        protected void SelectPage(MaterialDialogPage page)
        {
            // For a null page the previously checked button stays checked, so UpdatePreview still
            // reads that hidden page.
            if (page != null)
            {
                this.GetRadioButton(page).IsChecked = true;
            }

            foreach (MaterialDialogPage page_ in this.MaterialPages)
            {
                page_.Visibility = System.Windows.Visibility.Hidden;
            }

            if (page != null)
            {
                page.Visibility = System.Windows.Visibility.Visible;
            }

            this.UpdatePreview();
        }

        ///
        /// 更新
        ///
        private void Update(MaterialDialogPage page, GetMaterialElementOperation operation,
            bool sets)
        {
            // An empty page with a known type is filled with the material that the command
            // parameter holds for that type and for the current UIType.
            if (page.Material == null)
            {
                System.Type materialType = page.MaterialType;

                if (materialType != null)
                {
                    MaterialCommandParameter materialParameter = CommandSupport.MaterialParameter;
                    Material material = null;

                    switch (this.UIType)
                    {
                        case MaterialUIType.Material3D:
                            material = materialParameter.GetMaterial3D(
                                materialType);
                            break;

                        case MaterialUIType.Material2D:
                            material = materialParameter.GetMaterial2D(
                                materialType);
                            break;
                    }

                    page.Material = material;
                }
            }

            Material pageMaterial = page.Material;

            if (pageMaterial != null &&
                this.UIType == MaterialUIType.Material2D)
            {
                // For 2D dialogs, Feel is cleared on every update, including for materials set
                // from a selection or the collection.
                pageMaterial.Feel = null;
            }

            page.Update(operation, sets);
        }

        ///
        /// ページの更新
        ///
        protected void Update(GetMaterialElementOperation operation,
            bool updatesAll)
        {
            // The flag is reset in finally, so a page that throws does not leave previews
            // suppressed.
            this.updating = true;

            try
            {
                foreach (MaterialDialogPage page in this.MaterialPages)
                {
                    this.Update(page, operation, updatesAll);
                }
            }
            finally
            {
                this.updating = false;
            }
        }

        ///
        /// プレビューの更新
        ///
        internal void UpdatePreview()
        {
            if (this.updating)
            {
                return;
            }

            MaterialDialogPage page = this.SelectedPage;

            if (page != null)
            {
                Material material = page.Material;

                this.preview.Update(material);
            }
            else
            {
                this.preview.Clear();
            }
        }

        ///
        /// this.Loaded
        ///
        private void this_Loaded(object sender,
            System.Windows.RoutedEventArgs e)
        {
            // The title comes from UIType, so EditMaterialDialog's BeginEdit, which runs in a
            // later Loaded handler, gets this label.
            this.Title = MaterialUITypeUtility.GetLabel(this.UIType);
            this.preview.Setup(this.CommandManager);
        }

        ///
        /// materialTypeRadioButton.Click
        ///
        private void materialTypeRadioButton_Click(object sender,
            System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton radioButton =
                (System.Windows.Controls.RadioButton)sender;
            MaterialDialogPage page = this.GetPage(radioButton);

            this.SelectPage(page);
        }

        ///
        /// collectionButton.Click
        ///
        private void collectionButton_Click(object sender,
            System.Windows.RoutedEventArgs e)
        {
            MaterialDialogPage page = this.SelectedPage;
            Material material;

            if (page != null)
            {
                material = page.Material;
            }
            else
            {
                material = null;
            }

            // The checked page's material, or null, is passed as the collection dialog's starting
            // material.
            MaterialCollectionDialog dialog = new MaterialCollectionDialog(
                this.UIType, this.Model, material, null);

            dialog.Owner = CyteNo.TrendX.Framework.WindowUtility.GetWindowFromVisual(this);

            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult != true)
            {
                return;
            }

            material = dialog.Item;

            // A null item gives a null type, which routes to the first page and empties its
            // material. The Update call below then refills that material from the command
            // parameter.
            System.Type type = (material != null) ? material.GetType() : null;
            MaterialDialogPage selectedPage = this.GetPage(type);

            // An item whose type matches no page changes no page, and SelectPage(null) then hides
            // every page.
            if (selectedPage != null)
            {
                selectedPage.Material = material;
            }

            // All pages are refreshed with updatesAll set to true, unlike the load-time call,
            // which passes false.
            this.Update(null, true);
            this.SelectPage(selectedPage);
        }
    }
}
