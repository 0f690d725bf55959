/*
 * Ribbon button that opens a modal figure-setting dialog for a view's model. The host passes in
 * the view through IStateUI.UpdateContents, and the click handler later reads that view for both
 * the model and the owner window. UpdateState always returns true.
 */
#pragma warning disable 1591

namespace CyteNo.TrendX.VisualModel.UI2D {
    using CyteNo.TrendX.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;


    /// <summary>
    /// FigureSettingButton
    /// </summary>
    public sealed partial class FigureSettingButton : RibbonButton, IStateUI {

        #region フィールド

        /// <summary>
        /// Assigned only in UpdateContents, and the click handler dereferences it, so
        /// UpdateContents must run before the first click.
        /// </summary>
        private ViewControl viewControl;

        #endregion フィールド

        #region コンストラクタ

        public FigureSettingButton() {
            this.InitializeComponent();
            this.Click += new RoutedEventHandler(this_Click);
        }

        #endregion コンストラクタ

        #region イベント捕捉メソッド

        private void this_Click(object sender, RoutedEventArgs e) {
            // The dialog is owned by the window that holds the view control, not the button's own
            // window.
            FigureSettingDialog dialog = new FigureSettingDialog(
                this.viewControl.Model) {
                    Owner = CyteNo.TrendX.Framework.WindowUtility.GetWindowFromVisual(this.viewControl)
                };
            dialog.ShowDialog();
        }

        #endregion イベント捕捉メソッド

        #region IStateUI メンバ

        void IStateUI.UpdateContents(ViewControl viewControl) {
            this.viewControl = viewControl;
        }

        bool IStateUI.UpdateState(ViewControl viewControl) {
            return true;
        }

        #endregion IStateUI メンバ
    }
}



#pragma warning restore 1591
