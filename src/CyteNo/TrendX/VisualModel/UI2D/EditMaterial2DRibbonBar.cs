/*
 * A ribbon bar whose edit-material button is given the bar's own orientation once the bar has been
 * created.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using CyteNo.TrendX.VisualModel.UI;

    public sealed partial class EditMaterial2DRibbonBar : CommandRibbonBar
    {
        public EditMaterial2DRibbonBar()
        {
            this.InitializeComponent();
        }
        
        protected internal override void OnCreated()
        {
            base.OnCreated();
            // Done after base.OnCreated, so the button takes the orientation the bar holds once
            // base creation has run.
            this.editMaterialButton.Orientation = base.Orientation;
        }
    }
}
