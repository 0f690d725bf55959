/*
 * Ribbon button that opens a modal pen color dialog for the current view's model, owned by the
 * view's window. The view is stored by IStateUI.UpdateContents, which must run before the first
 * click. UpdateState always reports true.
 */
using System.Windows;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.UiObjects;
using CyteNo.TrendX.VisualModel.CollectionFiles.Dialogs;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed partial class PenColorSettingButton : RibbonButton, IStateUI
	{
		private ViewControl viewControl;

		public PenColorSettingButton()
		{
			InitializeComponent();

			Click += this_Click;
		}

		private void this_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new PenColorSettingDialog(viewControl.Model);

			var ownerWindow = WindowUtility.GetWindowFromVisual(viewControl);
			dialog.Owner = ownerWindow;

			dialog.ShowDialog();
		}

		void IStateUI.UpdateContents(ViewControl viewControl)
		{
			this.viewControl = viewControl;
		}

		bool IStateUI.UpdateState(ViewControl viewControl)
		{
			return true;
		}
	}
}
