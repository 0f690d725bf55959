/*
 * A ribbon bar deriving from PenColorRibbonBar whose only added behavior is loading its XAML
 * layout on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CyteNo.TrendX.VisualModel.Media;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// Interaction logic for EditPenColorRibbonBar.xaml
    /// </summary>
    public partial class EditPenColorRibbonBar : PenColorRibbonBar
    {
        public EditPenColorRibbonBar()
        {
            // Loads the XAML-declared elements; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
