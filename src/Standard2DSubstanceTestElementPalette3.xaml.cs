/*
 * Code-behind for a WPF PropertyCommandUI control whose constructor only loads its XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

/// <summary>
/// PropertyCommandPanel の相互作用ロジック
/// </summary>
internal sealed partial class PropertyCommandPanel : PropertyCommandUI
{
    public PropertyCommandPanel()
    {
        this.InitializeComponent();
    }
}
