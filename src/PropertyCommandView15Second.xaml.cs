sealed partial class PropertyCommandView15Second : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView15Second()
	{
		// Builds the element tree declared in XAML before the view is used.
		this.InitializeComponent();
	}
}
