using System.Windows;
using System.Windows.Controls;

sealed partial class PropertyCommandView7 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView7()
	{
		// Loads the XAML layout; skipping it leaves the view with no content.
		this.InitializeComponent();
	}
}
