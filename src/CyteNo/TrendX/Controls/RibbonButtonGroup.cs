namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// A row of small buttons (check boxes, buttons) framed together on a ribbon bar.
	/// </summary>
	public class RibbonButtonGroup : ItemsControl
	{
		static RibbonButtonGroup()
		{
			var panel = new FrameworkElementFactory(typeof(StackPanel));
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			ItemsPanelProperty.OverrideMetadata(typeof(RibbonButtonGroup), new FrameworkPropertyMetadata(new ItemsPanelTemplate(panel)));
			BorderThicknessProperty.OverrideMetadata(typeof(RibbonButtonGroup), new FrameworkPropertyMetadata(new Thickness(1.0)));
			BorderBrushProperty.OverrideMetadata(typeof(RibbonButtonGroup), new FrameworkPropertyMetadata(SystemColors.ControlDarkBrush));
			MarginProperty.OverrideMetadata(typeof(RibbonButtonGroup), new FrameworkPropertyMetadata(new Thickness(2.0)));
		}
	}
}
