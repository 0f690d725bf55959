/*
 * Ribbon bar deriving from PenRibbonBar, built entirely from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// 入力用のPenRibbonBarです。
    /// </summary>
    public partial class InputPenRibbonBar : PenRibbonBar
    {
        public InputPenRibbonBar()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
