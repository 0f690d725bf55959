/*
 * A modal window for choosing a 2D pattern type from a list. The constructor stores the starting
 * type, and on Loaded the list is filled with the values from Pattern2DMaterialTypes and that type
 * is selected. Confirming with OK, or with a left double-click on the selected item, copies the
 * list selection back into PatternType and sets DialogResult to true. When the window is shown
 * with ShowDialog, this closes it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// 模様検索ダイアログ
    /// </summary>
    internal sealed partial class Pattern2DMaterialTypesDialog
        : Window
    {
        /// <summary>
        /// 模様検索ダイアログの初期化
        /// </summary>
        public Pattern2DMaterialTypesDialog(Pattern2DMaterialType patternType)
        {
            InitializeComponent();
            PatternType = patternType;

            Loaded += new RoutedEventHandler(this_Loaded);
        }

        #region public PatternType 模様タイプ

        /// <summary>
        /// 模様タイプ
        /// </summary>
        public Pattern2DMaterialType PatternType { get; set; }

        #endregion

        #region private this_Loaded

        /// <summary>
        /// 模様検索ダイアログ読み込みイベント
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            IEnumerable<Pattern2DMaterialType> values;

            values = Pattern2DMaterialTypes.Values;
            typeListBox.ItemsSource = values;
            // The selection is applied after ItemsSource so that the initial PatternType can be
            // matched against the values just loaded.
            typeListBox.SelectedValue = PatternType;

            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        #endregion

        #region private typeListBox_MouseDoubleClick ダブルクリック時のイベント

        /// <summary>
        /// ダブルクリックの処理
        /// </summary>
        private void typeListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            ItemContainerGenerator itemContainerGenerator;
            ListBoxItem listBoxItem;
            Point position;
            HitTestResult result;

            itemContainerGenerator = typeListBox.ItemContainerGenerator;
            // With no selection, SelectedIndex is -1 and no container is returned, so the null
            // check ends the handler.
            listBoxItem = itemContainerGenerator.ContainerFromIndex(typeListBox.SelectedIndex) as ListBoxItem;
            if (listBoxItem == null)
            {
                return;
            }

            position = e.GetPosition(listBoxItem);
            result = VisualTreeHelper.HitTest(listBoxItem, position);
            // A null hit means the double-click position lies outside the selected item's visuals,
            // for instance on empty list space, so the click is not treated as confirmation.
            if (result == null || result.VisualHit == null)
            {
                return;
            }

            okButton_Click(sender, e);
        }

        #endregion

        #region private okButton_Click

        /// <summary>
        /// OKボタクリックの処理
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            PatternType = typeListBox.SelectedValue;
            DialogResult = true;
        }

        #endregion
    }
}
