using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for ProcessCommands.xaml
/// </summary>
sealed partial class PropertyCommandView10 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView10()
	{
		this.InitializeComponent();
	}
}
