/*
 * Creates a command view whose layout is declared in paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

sealed partial class PropertyCommandView2 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView2()
	{
		this.InitializeComponent();
	}
}
