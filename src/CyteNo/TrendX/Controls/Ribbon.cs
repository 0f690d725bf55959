namespace CyteNo.TrendX.Controls
{
	using System.Windows.Controls;

	/// <summary>
	/// The ribbon over a view: one <see cref="RibbonTabItem"/> a command context, each holding its ribbon bars.
	/// </summary>
	public class Ribbon : TabControl
	{
	}
}
