/*
 * User control that presents an alignment list box as a nullable TextAlignment selection. Reading
 * takes the Tag of the selected ListBoxItem, writing goes through the list box's SelectedValue,
 * and change subscriptions go straight to the list box.
 */
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// TextAlignmentControl.xaml の相互作用ロジック
    /// </summary>
    public partial class TextAlignmentControl : UserControl
    {
        public TextAlignmentControl()
        {
            this.InitializeComponent();
        }

        public TextAlignment? SelectedValue
        {
            get
            {
                // Gives null when nothing is selected; the cast throws if the selected item is not
                // a ListBoxItem.
                var item = (ListBoxItem)this.alignmentListBox.SelectedItem;
                if (item == null)
                {
                    return null;
                }
                // Unboxing gives null for a null Tag and throws if the Tag holds another type.
                return (TextAlignment?)item.Tag;
            }
            set
            {
                this.alignmentListBox.SelectedValue = value;
            }
        }

        /// <summary>
        /// Handlers attach to the list box itself, so the sender they receive is the list box, not
        /// this control.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                this.alignmentListBox.SelectionChanged += value;
            }
            remove
            {
                this.alignmentListBox.SelectionChanged -= value;
            }
        }
    }
}
