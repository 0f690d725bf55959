/*
 * Opens a modal dialog for the model of the ViewControl most recently passed to
 * IStateUI.UpdateContents, which only stores it; UpdateState reports true for any view.
 * UpdateContents has to run before the first click, since the click handler reads
 * ViewControl.Model while the field starts out null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using System.Windows.Media.Effects;

namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed partial class PenDashStyleSettingButton : RibbonButton, IStateUI
    {

        #region PublicMethod


        public PenDashStyleSettingButton()
            : base()
        {
            this.InitializeComponent();
            this.Click += new RoutedEventHandler(this_Click);
        }

        void this_Click(object sender, RoutedEventArgs e)
        {
            var d = new VisualModel.UI.PenDashStyleSettingDialog(ViewControl.Model);
            // Setting the window that hosts the view as owner keeps the modal dialog above that
            // window until ShowDialog returns.
            d.Owner = WindowUtility.GetWindowFromVisual(ViewControl);
            d.ShowDialog();
        }

        #endregion


        #region PrivateField

        private ViewControl ViewControl = null;

        #endregion


        #region IStateUI メンバ

        void IStateUI.UpdateContents(ViewControl viewControl)
        {
            this.ViewControl = viewControl;
        }

        bool IStateUI.UpdateState(ViewControl viewControl)
        {
            return true;
        }

        #endregion

    }
}
