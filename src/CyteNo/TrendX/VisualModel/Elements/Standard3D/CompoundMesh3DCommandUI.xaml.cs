/*
 * Code-behind for a XAML-defined PropertyCommandUI. Its only work is the constructor, which loads
 * the markup through InitializeComponent.
 */
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// CompoundMesh3DCommandUI.xaml の相互作用ロジック
    /// </summary>
    internal partial class CompoundMesh3DCommandUI : PropertyCommandUI
    {
        public CompoundMesh3DCommandUI()
        {
            InitializeComponent();
        }
    }
}
