using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for TransformationCommands.xaml
/// </summary>		
sealed partial class PropertyCommandView13 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
	public PropertyCommandView13()
	{
		this.InitializeComponent();
	}
}
