/*
 * A WPF ListBox that keeps its items sorted ascending by the property named in SelectedValuePath
 * and exposes SelectedValue as a nullable uint.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.Data.NotationManager;
using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.UI
{
    public partial class PenDashStyleListBox : System.Windows.Controls.ListBox
    {

        public PenDashStyleListBox()
            : base()
        {
            this.InitializeComponent();
            var s = new SortDescription(SelectedValuePath, ListSortDirection.Ascending);
            this.Items.SortDescriptions.Add(s);
        }
        public new uint? SelectedValue
        {
            // The unboxing cast throws InvalidCastException unless the underlying value is null or
            // a boxed uint.
            get { return (uint?)base.SelectedValue; }
            set { base.SelectedValue = value; }
        }

    
    }
}
