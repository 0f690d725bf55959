/*
 * Abstract dialog window base whose internal constructor limits subclasses to this assembly.
 */
namespace CyteNo.TrendX.VisualModel.UI
{
    using CyteNo.TrendX.Controls;

    public abstract partial class ReferenceMapDialog : WindowEx
    {
        internal ReferenceMapDialog()
        {
            // Loads the content declared in the companion XAML.
            this.InitializeComponent();
        }
    }
}
