/*
 * Lets the user rename an Image. The loaded handler copies the current name into the text box, and
 * the OK handler writes the text back and closes the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Data.Base.Drawing;
using Image = CyteNo.TrendX.VisualModel.Elements.Materials.Image;

namespace CyteNo.TrendX.VisualModel.UI {
	/// <summary>
	/// ImagePropertyDialog.xaml の相互作用ロジック
	/// </summary>
	internal sealed partial class ImagePropertyDialog : WindowEx {
		private readonly Image image;

		public ImagePropertyDialog(Image image) {
			InitializeComponent();
			this.image = image;
			this.Loaded += this_Loaded;
		}

		private void this_Loaded(Object sender, RoutedEventArgs e) {
			this.nameTextBox.Text = this.image.Name;
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		/// <summary>
		/// The name is written back only here, so closing the dialog any other way leaves the image
		/// unchanged.
		/// </summary>
		private void okButton_Click(Object sender, RoutedEventArgs e) {
			this.image.Name = this.nameTextBox.Text;
			this.DialogResult = true;
		}
	}
}
