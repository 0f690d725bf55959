sealed partial class PropertyCommandView11Second : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView11Second()
	{
		// Without this call the XAML content is never loaded and the view stays empty.
		this.InitializeComponent();
	}
}
