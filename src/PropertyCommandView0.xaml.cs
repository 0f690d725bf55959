sealed partial class PropertyCommandView0 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView0()
	{
		// Loads the paired XAML so the view's elements exist once construction ends.
		this.InitializeComponent();
	}
}
