/*
 * Builds a command view whose controls are declared in paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

sealed partial class PropertyCommandView1 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView1()
	{
		this.InitializeComponent();
	}
}
