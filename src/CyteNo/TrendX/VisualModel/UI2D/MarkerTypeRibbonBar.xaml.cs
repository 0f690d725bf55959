/*
 * Abstract command ribbon bar that loads its XAML-defined layout when constructed.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    public abstract partial class MarkerTypeRibbonBar : UI.CommandRibbonBar
    {
        public MarkerTypeRibbonBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Overridden empty without calling the base, so updating contents here runs no code.
        /// </summary>
        protected override void UpdateContents()
        {
        }
    }
}
