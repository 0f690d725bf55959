/*
 * A toolbar-style button that opens a modal dialog for editing 2D materials. The constructor loads
 * the tooltip and icon from resources, then assigns Orientation so that its setter picks the label
 * text, and subscribes to Click. GetMaterial gives the base class the currently selected 2D
 * material. Each click builds a fresh dialog with the set of 2D pages and shows it, owned by the
 * window that hosts the button.
 */
using System.Windows.Controls;
using System.Windows;

using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public sealed class EditMaterial2DButton
        : EditMaterialButton
    {
        /// <summary>
        /// 2D材料編集ボタンクラスの初期化
        /// </summary>
        public EditMaterial2DButton()
        {
            ToolTipText = Rss.EditMaterial2DButtonToolTip;
            IconImage = Controls.ResourceAccessHelper.GetResourceImageSource(GetType(), Rss.EditMaterial2DButtonIconImage);
            // Setting Orientation here is what gives the button its initial label, because the
            // setter writes Label.
            Orientation = Orientation.Horizontal;

            Click += new RoutedEventHandler(this_Click);
        }

        #region public 材料ボタンの表示方向を設定

        /// <summary>
        /// 材料ボタンの表示の向きを設定
        /// </summary>
        public Orientation Orientation
        {
            set
            {
                switch (value)
                {
                    // Any value other than the two named orientations leaves Label unchanged.
                    default:
                        break;

                    case Orientation.Horizontal:
                        Label = Rss.Material2DButtonHorizontalLabel;
                        break;

                    case Orientation.Vertical:
                        Label = Rss.Material2DButtonVerticalLabel;
                        break;
                }
            }
        }

        #endregion

        #region protected GetMaterial コマンドパラーメータから材料を取得

        /// <summary>
        /// コマンドパラメータから材料を取得
        /// </summary>
        /// <returns></returns>
        protected override Material GetMaterial()
        {
            return CommandSupport.SelectedMaterial2D;
        }

        #endregion

        #region private this_Click 材料ボタンが押されたときのイベント関数

        /// <summary>
        /// 材料ボタンが押されたときのイベント関数
        /// </summary>
        private void this_Click(object sender, RoutedEventArgs e)
        {
            EditMaterialDialog materialDialog;

            // A new dialog is built on every click, so the pages are added in this order each
            // time. The Group2D type and the button's CommandManager are passed into the dialog.
            materialDialog = new EditMaterialDialog(MaterialUIType.Group2D, CommandManager);
            materialDialog.AddPage(new NoneMaterialDialogPage());
            materialDialog.AddPage(new SolidMaterialDialogPage());
            materialDialog.AddPage(new Gradient2DMaterialDialogPage());
            materialDialog.AddPage(new TextureMaterialDialogPage());
            materialDialog.AddPage(new Pattern2DMaterialDialogPage());
            materialDialog.AddPage(new Symbol2DMaterialDialogPage());
            materialDialog.AddPage(new Lines2DMaterialDialogPage());


            materialDialog.Owner = WindowUtility.GetWindowFromVisual(this);
            materialDialog.ShowDialog();
        }

        #endregion
    }
}
