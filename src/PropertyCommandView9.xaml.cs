sealed partial class PropertyCommandView9 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView9()
	{
		// Must run in the constructor so the XAML-defined controls exist immediately.
		this.InitializeComponent();
	}
}
