/*
 * Code-behind for the command UI of 3D line elements, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.UI;


namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
    internal sealed partial class Lines3DCommandUI
        : PropertyCommandUI {
        public Lines3DCommandUI() {
            InitializeComponent();
        }
    }
}
