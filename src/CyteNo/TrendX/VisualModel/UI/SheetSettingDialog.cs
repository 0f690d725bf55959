/*
 * Lets the user edit a sheet's paper size (standard or free), orientation and four margins. On
 * load the sheet's current values are copied into the controls, and the size radio buttons switch
 * which size panel is visible through UpdateSizePanels. OK validates the inputs, derives the
 * resulting sheet size with Sheet.GetSheetSize and rejects margin pairs that reach the sheet's
 * width or height. It then writes every value back to the sheet, inside a model BeginEdit/EndEdit
 * pair unless stand-alone, and reports success through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed partial class SheetSettingDialog : Window
	{
		public SheetSettingDialog(Model model, Sheet sheet, bool isStandAlone)
		{
			this.InitializeComponent();
			this.model = model;
			this.sheet = sheet;
			this.isStandAlone = isStandAlone;
			// Attaches the model's notation manager to this window so notation-aware controls
			// inside it can use it.
			NotationUIService.SetNotationManager(this, model.NotationManager);
			base.Loaded += new RoutedEventHandler(this.this_Loaded);
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			this.standardSizeComboBox.ItemsSource = Sheet.StandardSizeTable;
			StandardSheetSize standardSize = this.sheet.StandardSize;
			if (standardSize == StandardSheetSize.Free)
			{
				this.freeSizeRadioButton.IsChecked = new bool?(true);
				// A3 is preselected so the combo box already holds a value if the user switches
				// from free size to a standard size.
				this.standardSizeComboBox.SelectedValue = StandardSheetSize.A3;
			}
			else
			{
				this.standardSizeRadioButton.IsChecked = new bool?(true);
				this.standardSizeComboBox.SelectedValue = this.sheet.StandardSize;
			}
			// The free-size fields are filled even when a standard size is chosen, so the sheet's
			// stored free size is kept.
			this.widthTextBox.Value = this.sheet.FreeSize.X;
			this.heightTextBox.Value = this.sheet.FreeSize.Y;
			foreach (RadioButton radioButton in this.orientationPanel.Children)
			{
				// Every child of the orientation panel must be a RadioButton whose Tag is a
				// SheetOrientation, or these casts throw.
				SheetOrientation sheetOrientation = (SheetOrientation)radioButton.Tag;
				if (sheetOrientation == this.sheet.Orientation)
				{
					radioButton.IsChecked = new bool?(true);
				}
			}
			this.leftMarginTextBox.Value = this.sheet.LeftMargin;
			this.bottomMarginTextBox.Value = this.sheet.BottomMargin;
			this.rightMarginTextBox.Value = this.sheet.RightMargin;
			this.topMarginTextBox.Value = this.sheet.TopMargin;
			this.UpdateSizePanels();
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		private void UpdateSizePanels()
		{
			bool? isChecked = this.freeSizeRadioButton.IsChecked;
			// A null (indeterminate) IsChecked counts as unchecked, so the standard panel is
			// shown.
			if (isChecked.GetValueOrDefault() && isChecked != null)
			{
				this.standardSizePanel.Visibility = Visibility.Hidden;
				this.freeSizePanel.Visibility = Visibility.Visible;
				return;
			}
			this.standardSizePanel.Visibility = Visibility.Visible;
			this.freeSizePanel.Visibility = Visibility.Hidden;
		}

		private void sizeButton_Click(object sender, RoutedEventArgs e)
		{
			this.UpdateSizePanels();
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// Stops before any range checks if a control in the window reports a validation error.
			if (!ValidationCheckHelper.Validate(this, true))
			{
				return;
			}
			bool? isFreeChecked = this.freeSizeRadioButton.IsChecked;
			StandardSheetSize standardSize;
			if (isFreeChecked.GetValueOrDefault() && isFreeChecked != null)
			{
				standardSize = StandardSheetSize.Free;
			}
			else
			{
				standardSize = (StandardSheetSize)this.standardSizeComboBox.SelectedValue;
			}
			Vector2 freeSize = new Vector2(this.widthTextBox.Value, this.heightTextBox.Value);
			// If no orientation button is checked, the enum's default value is used; if several
			// are checked, the last one wins.
			SheetOrientation orientation = default(SheetOrientation);
			foreach (RadioButton radioButton in this.orientationPanel.Children)
			{
				bool? isChecked = radioButton.IsChecked;
				if (isChecked.GetValueOrDefault() && isChecked != null)
				{
					orientation = (SheetOrientation)radioButton.Tag;
				}
			}
			double leftMargin = this.leftMarginTextBox.Value;
			double bottomMargin = this.bottomMarginTextBox.Value;
			double rightMargin = this.rightMarginTextBox.Value;
			double topMargin = this.topMarginTextBox.Value;
			TextBox invalidTextBox = null;
			Vector2 sheetSize = Sheet.GetSheetSize(standardSize, freeSize, orientation);
			// The horizontal pair is checked first, so only one text box is flagged even when both
			// pairs overflow. For example, left 30 and right 20 on a sheet 40 wide give 50 >= 40,
			// and the larger left margin is flagged.
			if (leftMargin + rightMargin >= sheetSize.X)
			{
				invalidTextBox = (leftMargin >= rightMargin) ? this.leftMarginTextBox : this.rightMarginTextBox;
			}
			else if (bottomMargin + topMargin >= sheetSize.Y)
			{
				invalidTextBox = (bottomMargin >= topMargin) ? this.bottomMarginTextBox : this.topMarginTextBox;
			}
			if (invalidTextBox != null)
			{
				TrendXApplication.MessageBox(this, "上面の値を修正してください。\r\nページサイズからはみ出しています。", MessageBoxButton.OK, MessageBoxImage.Hand);
				// Focuses and selects the whole text of the offending box so the user can retype
				// it directly.
				invalidTextBox.Focus();
				invalidTextBox.Select(0, invalidTextBox.Text.Length);
				return;
			}
			// A stand-alone sheet is changed without opening a model edit.
			if (!this.isStandAlone)
			{
				this.model.BeginEdit("WHK5H3xDOelTRAgueax/EZZovwW0R/Reza6c83dUelF0=");
			}
			this.sheet.StandardSize = standardSize;
			this.sheet.FreeSize = freeSize;
			this.sheet.Orientation = orientation;
			this.sheet.LeftMargin = leftMargin;
			this.sheet.BottomMargin = bottomMargin;
			this.sheet.RightMargin = rightMargin;
			this.sheet.TopMargin = topMargin;
			if (!this.isStandAlone)
			{
				this.model.EndEdit();
			}
			// Setting DialogResult closes the dialog when it was opened with ShowDialog.
			base.DialogResult = new bool?(true);
		}

		private readonly Model model;

		private readonly Sheet sheet;

		private readonly bool isStandAlone;
	}
}
