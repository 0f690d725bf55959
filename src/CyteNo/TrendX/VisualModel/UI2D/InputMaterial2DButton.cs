/*
 * A button that opens a modal dialog for entering 2D materials. Its constructor loads the tooltip
 * and icon from resources, sets Orientation so that the setter assigns the horizontal label, and
 * subscribes to Click. GetMaterial reads the current material command parameter and returns its 2D
 * material. Each click constructs a new input dialog with the same seven 2D pages as the edit
 * button and shows it, owned by the hosting window.
 */
using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    #region public class InputMaterial2DButton 2次元の材料入力ボタンクラス

    /// <summary>
    /// 2次元の材料入力ボタンクラス
    /// </summary>
    public sealed class InputMaterial2DButton
        : InputMaterialButton
    {
        /// <summary>
        /// 2次元の材料入力ボタンクラスの初期化
        /// </summary>
        public InputMaterial2DButton()
        {
            ToolTipText = Rss.InputMaterial2DButtonToolTip;
            IconImage = Controls.ResourceAccessHelper.GetResourceImageSource(GetType(), Rss.InputMaterial2DButtonIconImage);
            Orientation = Orientation.Horizontal;

            Click += new RoutedEventHandler(this_Click);
        }

        #region public Orientation ボタンの向き

        /// <summary>
        /// 材料入力ボタンの表示の向きを設定
        /// </summary>
        public Orientation Orientation
        {
            set
            {
                // Only Horizontal and Vertical change Label; any other value falls to default and
                // leaves Label as it was.
                switch (value)
                {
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
            MaterialCommandParameter materialCommandParameter;

            // The parameter is fetched on each call and nothing is stored, so repeated calls read
            // whatever CommandSupport returns at that time.
            materialCommandParameter = CommandSupport.GetParameter<MaterialCommandParameter>();
            return materialCommandParameter.GetMaterial2D();
        }

        #endregion

        #region private this_Click 材料ボタンが押されたときのイベント関数

        /// <summary>
        /// 材料ボタンが押されたときのイベント関数
        /// </summary>
        private void this_Click(object sender, RoutedEventArgs e)
        {
            InputMaterialDialog materialDialog;

            materialDialog = new InputMaterialDialog(MaterialUIType.Group2D, CommandManager);
            materialDialog.AddPage(new NoneMaterialDialogPage());
            materialDialog.AddPage(new SolidMaterialDialogPage());
            materialDialog.AddPage(new Gradient2DMaterialDialogPage());
            materialDialog.AddPage(new TextureMaterialDialogPage());
            materialDialog.AddPage(new Pattern2DMaterialDialogPage());
            materialDialog.AddPage(new Symbol2DMaterialDialogPage());
            materialDialog.AddPage(new Lines2DMaterialDialogPage());


            // Owner is set before ShowDialog so that the modal dialog belongs to the window
            // containing this button; the dialog's result is not read here.
            materialDialog.Owner = WindowUtility.GetWindowFromVisual(this);
            materialDialog.ShowDialog();
        }

        #endregion
    }
    #endregion
}
