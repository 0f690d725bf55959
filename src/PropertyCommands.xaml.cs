/*
 * Builds a property command view; its constructor does nothing but load the layout declared in
 * paired XAML markup.
 */
using CyteNo.TrendX.VisualModel.UI2D;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for PropertyCommands.xaml
/// </summary>
sealed partial class PropertyCommandView14 : CyteNo.TrendX.VisualModel.UI.PropertyCommandUI
{
    public PropertyCommandView14()
    {
        InitializeComponent();
    }
}
