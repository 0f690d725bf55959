/*
 * Creates a command view; its constructor just loads the layout from paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

sealed partial class PropertyCommandView15 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView15()
	{
		this.InitializeComponent();
	}
}
