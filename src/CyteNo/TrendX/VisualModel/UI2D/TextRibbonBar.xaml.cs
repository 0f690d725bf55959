/*
 * An abstract ribbon bar whose IsMultiline flag decides, once OnCreated runs, whether the
 * single-line text box is shown and which way its inner panel stacks, taking the bar's own
 * Orientation into account.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    public abstract partial class TextRibbonBar : Command2DRibbonBar
    {
        /// <summary>
        /// The setter only stores the value and re-runs no layout, so a change counts only if made
        /// before OnCreated.
        /// </summary>
        private bool _IsMultiline;

        protected TextRibbonBar()
        {
            InitializeComponent();
        }


        public bool IsMultiline
        {
            get
            {
                return _IsMultiline;
            }
            set
            {
                _IsMultiline = value;
            }
        }

        protected internal override void OnCreated()
        {
            base.OnCreated();
            // Multiline mode collapses the single-line text box.
            textTextBox.Visibility = IsMultiline == true ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            switch (this.Orientation)
            {
                case System.Windows.Controls.Orientation.Horizontal:
                    // A horizontal bar stacks its panel vertically only in multiline mode.
                    Panel.Orientation = IsMultiline == true ? System.Windows.Controls.Orientation.Vertical : System.Windows.Controls.Orientation.Horizontal;
                    break;
                case System.Windows.Controls.Orientation.Vertical:
                    // A vertical bar always lays its panel out horizontally, whatever IsMultiline
                    // is.
                    Panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    break;
            }
        }
    }
}
