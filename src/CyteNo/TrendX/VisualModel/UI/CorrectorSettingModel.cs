/*
 * Provides a button whose tooltip text and image are set through write-only properties. Also
 * provides a corrector that shows a modal dialog, owned by the window holding its view, and
 * returns the dialog's result only when the user confirms.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI
{
	#region ImageButton.

	sealed partial class ImageButton : System.Windows.Controls.Button
	{
		public ImageButton()
		{
			this.InitializeComponent();
		}

		public string Label
		{
			set { this.toolTip.Content = value; }
		}
		public System.Windows.Media.ImageSource Image
		{
			set { this.image.Source = value; }
		}
	}
	#endregion

	public class StandardCorrector : CyteNo.TrendX.VisualModel.Corrector
	{
		protected override CorrectionResult OnAct()
		{
			var w = new StandardCorrectorDialog(this);
			w.Owner = Framework.WindowUtility.GetWindowFromVisual(this.View.Control);
			bool? r = w.ShowDialog();
			// A null or false dialog result both fall through to Cancel.
			if (r == true) return w.Result;
			else return CorrectionResult.Cancel;
		}
	}
}
