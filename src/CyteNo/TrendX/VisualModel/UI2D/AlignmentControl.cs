/*
 * Exposes an Alignment choice from a list box named lb. The getter reads the Alignment held in the
 * selected item's Tag. The setter and the SelectionChanged event pass straight through to the list
 * box.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using CyteNo.TrendX.VisualModel.Base2D;
    using System.Windows.Controls;

    public partial class AlignmentControl : UserControl
    {
        public AlignmentControl()
        {
            this.InitializeComponent();
        }

        public Alignment? SelectedValue
        {
            // Treats the selected item as a ListBoxItem and unboxes its Tag as an Alignment. With
            // no selection the result is null.
            get
            {
                ListBoxItem selectedItem = (ListBoxItem) this.lb.SelectedItem;
                if (selectedItem != null)
                {
                    return new Alignment?((Alignment) selectedItem.Tag);
                }
                return null;
            }
            set
            {
                this.lb.SelectedValue = value;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            // Handlers are attached to the inner list box, so the sender they receive is the list
            // box, not this control.
            add
            {
                this.lb.SelectionChanged += value;
            }
            remove
            {
                this.lb.SelectionChanged -= value;
            }
        }
    }
}
