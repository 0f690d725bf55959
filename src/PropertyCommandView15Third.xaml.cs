sealed partial class PropertyCommandView15Third : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView15Third()
	{
		// Loads the paired XAML markup, creating the controls this view displays.
		this.InitializeComponent();
	}
}
