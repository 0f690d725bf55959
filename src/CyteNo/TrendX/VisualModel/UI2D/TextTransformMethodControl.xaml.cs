/*
 * Lets the user pick a dimension text direction transform method from a list box: the choice is
 * read from the selected item's Tag, and selection events go straight to the list box.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 寸法文字位置変換方法を選択するコントロールです。
    /// </summary>
    public partial class TextTransformMethodControl : UserControl
    {
        public TextTransformMethodControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 現在選択されている寸法文字位置変換方法の設定値を取得・設定します。
        /// </summary>
        public DirectionTransformMethod? SelectedValue
        {
            get
            {
                // Items must be ListBoxItem elements whose Tag holds a DirectionTransformMethod,
                // or the casts throw.
                ListBoxItem item = (ListBoxItem)_ListBox.SelectedItem;

                if (item == null) return null;

                return (DirectionTransformMethod)item.Tag;
            }
            set
            {
                // Selection uses the list box's own SelectedValue matching rather than comparing
                // Tags here.
                _ListBox.SelectedValue = value;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                // Handlers attach to the inner list box, so their sender is the list box, not this
                // control.
                _ListBox.SelectionChanged += value;
            }
            remove
            {
                _ListBox.SelectionChanged -= value;
            }
        }
    }
}
