namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// A row of ribbon buttons that all take the width of the widest one.
	/// </summary>
	public class RibbonSyncSizeButtonGroup : ItemsControl
	{
		static RibbonSyncSizeButtonGroup()
		{
			var panel = new FrameworkElementFactory(typeof(UniformGrid));
			panel.SetValue(UniformGrid.RowsProperty, 1);
			ItemsPanelProperty.OverrideMetadata(typeof(RibbonSyncSizeButtonGroup), new FrameworkPropertyMetadata(new ItemsPanelTemplate(panel)));
		}
	}
}
