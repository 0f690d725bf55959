using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for EditCommands.xaml
/// </summary>
sealed partial class PropertyCommandView11 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView11()
	{
		this.InitializeComponent();
	}
}
