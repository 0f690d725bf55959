/*
 * A ribbon button that opens a modal sheet settings dialog for the sheet of the current view. The
 * view control is stored when contents are updated and used later by the click handler, so
 * UpdateContents must run before any click.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI {

	public sealed partial class SheetSettingButton : RibbonButton, IStateUI {

		private ViewControl viewControl;

		public SheetSettingButton() {
			this.InitializeComponent();
			this.Click += new RoutedEventHandler(this_Click);
		}

		private void this_Click(object sender, RoutedEventArgs e) {
			// Uses the stored view control, which stays null until UpdateContents has been called.
			var model = viewControl.Model;
			var sheet = viewControl.View.Section.Sheet;
			var dialog = new SheetSettingDialog(model, sheet, false) {
				Owner = WindowUtility.GetWindowFromVisual(viewControl),
			};
			dialog.ShowDialog();
		}

		void IStateUI.UpdateContents(ViewControl viewControl) {
			this.viewControl = viewControl;
		}

		/// <summary>
		/// Enabled state is true only when the view has a section and that section has a sheet.
		/// </summary>
		bool IStateUI.UpdateState(ViewControl viewControl) {
			var section = viewControl.View.Section;
			if (section == null) {
				return false;
			}
			var sheet = section.Sheet;
			return sheet != null;
		}

	}

}
