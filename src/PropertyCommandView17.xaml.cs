sealed partial class PropertyCommandView17 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView17()
	{
		// Reads the XAML layout and creates its named elements for this view.
		this.InitializeComponent();
	}
}
