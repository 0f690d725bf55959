/*
 * Ribbon bar whose material button takes the bar's own orientation, copied once the base class has
 * finished its creation step.
 */
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// InputMaterial2DRibbonBar.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class InputMaterial2DRibbonBar : CyteNo.TrendX.VisualModel.UI.CommandRibbonBar
    {
        public InputMaterial2DRibbonBar()
        {
            this.InitializeComponent();
        }

        protected internal override void OnCreated()
        {
            base.OnCreated();
            // Set after base.OnCreated, so the bar's Orientation is read only once base creation
            // is done.
            this.materialButton.Orientation = this.Orientation;
        }
    }
}
