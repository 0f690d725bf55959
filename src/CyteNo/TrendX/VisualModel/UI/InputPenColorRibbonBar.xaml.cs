/*
 * Ribbon bar deriving from PenColorRibbonBar, built entirely from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// 入力用のPenColorRibbonBarです。
    /// </summary>
    public partial class InputPenColorRibbonBar : PenColorRibbonBar
    {
        public InputPenColorRibbonBar()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
