/*
 * Hosts a combo box of figures: one root entry plus one entry per figure map pair, filtered to the
 * current section. It also hosts two side buttons and a settings menu. UpdateContents builds the
 * list from a Section and stores that Section, which Model, the filter and the settings dialog all
 * depend on. It then clears the selection and toggle bindings, so callers must re-apply them
 * afterwards through SetSelectedValueBinding and SetIsIndependentBinding. When style setting is
 * enabled, clicks on an image inside an entry are intercepted by preview mouse handlers, which
 * toggle that figure's visibility inside a model edit instead of changing the selection.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using CyteNo.TrendX.Controls;
    using CyteNo.TrendX.Framework;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using CommandManager = CyteNo.TrendX.VisualModel.CommandManager;
    using Section = CyteNo.TrendX.VisualModel.Section;

    /// <summary>
    /// FigureComboBox.xaml の相互作用ロジック
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public partial class FigureComboBox : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Read only in the constructor, so it must be set before a FigureComboBox is created;
        /// false removes the combo box's context menu.
        /// </summary>
        public static bool EnablesSettingMenu = true;
        /// <summary>
        /// Backing flag for GetFromElementButtonIsAvailable, despite its name.
        /// </summary>
        private bool IsIndependentButtonIsAvailable;
        /// <summary>
        /// Backing flag for GetFromElementButtonIsVisible; the button shows only when this and the
        /// availability flag are both true.
        /// </summary>
        private bool GetFromElementButtonIsVisiblePrivate;

        public event SelectionChangedEventHandler SelectionChanged;

        #region ●メソッド（公開、コンストラクター）

        public FigureComboBox()
        {
            this.InitializeComponent();

            if (EnablesSettingMenu == false)
            {
                this.comboBox.ContextMenu = null;
            }

            // Sorts the item view ascending by the property named in SelectedValuePath, so indexes
            // in comboBox.Items follow that order rather than the ItemsSource array order.
            var sortDescription = new SortDescription(this.comboBox.SelectedValuePath, ListSortDirection.Ascending);

            this.comboBox.Items.SortDescriptions.Add(sortDescription);

            // Preview mouse handlers are attached on Loaded rather than here, after the template
            // is in place.
            this.Loaded += this.this_Loaded;
        }

        #endregion

        #region ●プロパティ

        #region ●●状態を決定するプロパティ（公開）

        #region ●●●StyleSettingIsEnabled

        /// <summary>
        /// Gates the preview mouse handlers: when false, clicks on entry images behave as ordinary
        /// combo box clicks and never edit visibility.
        /// </summary>
        public bool StyleSettingIsEnabled { get; set; }

        #region ○ShowsItemSetting

        [Obsolete("StyleSettingIsEnabled")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowsItemSetting
        {
            get
            {
                return this.StyleSettingIsEnabled;
            }

            set
            {
                this.StyleSettingIsEnabled = value;
            }
        }
        #endregion

        #endregion

        #region ●●●IsIndependentButtonIsVisible

        protected bool IsIndependentButtonIsVisible
        {
            get
            {
                return this.isIndependentButton.Visibility == Visibility.Visible;
            }

            set
            {
                this.isIndependentButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Collapses the button unless both flags are true; for example, available true and visible
        /// false gives Collapsed.
        /// </summary>
        private void RefreshGetFromElementButtonVisibility()
        {
            this.getFromElementButton.Visibility = this.GetFromElementButtonIsAvailable && this.GetFromElementButtonIsVisiblePrivate ? Visibility.Visible : Visibility.Collapsed;
        }

        #region ●●●GetFromElementButtonIsAvailable

        public bool GetFromElementButtonIsAvailable
        {
            get
            {
                return this.IsIndependentButtonIsAvailable;
            }

            set
            {
                this.IsIndependentButtonIsAvailable = value;
                this.RefreshGetFromElementButtonVisibility();
            }
        }
        #endregion

        public bool GetFromElementButtonIsVisible
        {
            get
            {
                return this.GetFromElementButtonIsVisiblePrivate;
            }

            set
            {
                this.GetFromElementButtonIsVisiblePrivate = value;
                this.RefreshGetFromElementButtonVisibility();
            }
        }

        #endregion

        #region ●●状態を決定するプロパティ（protected）

        /// <summary>
        /// Null until the first UpdateContents call; Model, the item filter and the settings dialog
        /// all dereference it.
        /// </summary>
        protected Section Section { get; private set; }
        protected Model Model
        {
            get
            {
                return this.Section.Model;
            }
        }

        #endregion

        #region ●●コントロールにアクセスするプロパティ（protected）

        protected ToolTip FigureToolTip
        {
            get
            {
                return (ToolTip)this.comboBox.ToolTip;
            }

            set
            {
                this.comboBox.ToolTip = value;
            }
        }

        protected ToolTip IsIndependentToolTip
        {
            get
            {
                return (ToolTip)this.isIndependentButton.ToolTip;
            }

            set
            {
                this.isIndependentButton.ToolTip = value;
            }
        }

        protected ToolTip GetFromElementToolTip
        {
            get
            {
                return (ToolTip)this.getFromElementButton.ToolTip;
            }

            set
            {
                this.getFromElementButton.ToolTip = value;
            }
        }

        #endregion

        #region ●●コントロールにアクセスするプロパティ（公開）

        public bool FigureIsEnabled
        {
            set
            {
                this.comboBox.IsEnabled = value;
            }
        }

        public bool IsIndependentIsEnabled
        {
            set
            {
                this.isIndependentButton.IsEnabled = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.comboBox.SelectedIndex;
            }

            set
            {
                this.comboBox.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Reading unboxes the selected item's key; assigning null selects index 0, the first entry
        /// in the sorted, filtered view, instead of clearing the selection.
        /// </summary>
        public uint? SelectedValue
        {
            get
            {
                return (uint?)this.comboBox.SelectedValue;
            }

            set
            {
                if (value.HasValue)
                {
                    this.comboBox.SelectedValue = value;
                }
                else
                {
                    this.comboBox.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Each Loaded event adds both preview handlers to the combo box.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            this.comboBox.PreviewMouseLeftButtonDown += this.comboBox_PreviewMouseLeftButtonDown;
            this.comboBox.PreviewMouseLeftButtonUp += this.comboBox_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Drives SelectedIndex from a uint? key on the source. The converter receives the live,
        /// filtered and sorted Items collection, so the index it produces matches what the combo
        /// box displays.
        /// </summary>
        protected void SetSelectedValueBinding(object source, string name)
        {
            var binding1 = new Binding(name);
            binding1.Source = source;
            binding1.Converter = new SelectedValueConverter();
            binding1.ConverterParameter = this.comboBox.Items;

            this.comboBox.SetBinding(Selector.SelectedIndexProperty, binding1);
        }

        /// <summary>
        /// Binds the toggle button's IsChecked directly to the named source property, with no
        /// converter.
        /// </summary>
        protected void SetIsIndependentBinding(object source, string name)
        {
            var binding2 = new Binding(name);
            binding2.Source = source;

            this.isIndependentButton.SetBinding(ToggleButton.IsCheckedProperty, binding2);
        }

        #region ●イベントハンドラ

        /// <summary>
        /// Item filter: the root entry (no FigureItem) is always shown, and other entries only when
        /// their figure's SectionKey equals the current Section's key.
        /// </summary>
        private bool comboBox_IsVisible(object item)
        {
            var viewItem = (ViewItem)item;

            return viewItem.FigureItem == null || viewItem.FigureItem.SectionKey == this.Section.Key;
        }

        #region ○●Model

        /// <summary>
        /// Rebuilds the entries from the section's figure map, with the root entry first and then
        /// one per pair; display order comes from the sort set in the constructor.
        /// </summary>
        public void UpdateContents(Section section)
        {
            var figureMap = section.Model.FigureMap;

            var items = new[] { ViewItem.CreateRoot(figureMap) }
                        .Concat(figureMap.Select(pair => new ViewItem(pair.Key, pair.Value)));

            // Assumes a change unless the same section is shown again with an identical list.
            bool itemsChanged = true;

            if (section == this.Section)
            {
                // Safe only on repeat calls, because ItemsSource was set to a ViewItem array by an
                // earlier call for this same section.
                var lastItems = (ViewItem[])this.comboBox.ItemsSource;

                // Compares key, visibility and name pairwise, so a rename or a visibility toggle
                // counts as a change.
                if (items.SequenceEqual(lastItems, new ViewItemComparer()))
                {
                    itemsChanged = false;
                }
            }

            // Section is stored before the filter is set so the filter compares against the new
            // section's key.
            this.Section = section;

            if (itemsChanged)
            {
                // ToArray enumerates the lazy query a second time, creating fresh ViewItem
                // objects, and ItemsSource is replaced only when the content differs.
                comboBox.ItemsSource = items.ToArray();
            }

            // Assigning the filter again makes the view re-evaluate every entry against the
            // possibly new Section.
            this.comboBox.Items.Filter = this.comboBox_IsVisible;

            // Both bindings refer to the previous source, so they are removed; callers re-bind
            // after this returns.
            BindingOperations.ClearBinding(comboBox, ComboBox.SelectedIndexProperty);
            BindingOperations.ClearBinding(isIndependentButton, ToggleButton.IsCheckedProperty);
        }

        #endregion

        #region ○●必須

        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            base.OnAccessKey(e);

            // Sends focus to the first focusable element inside this grid when its access key is
            // pressed.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
        #endregion

        #region ○●SelectionChanged

        /// <summary>
        /// comboBox.SelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-raises the inner combo box's selection change with this control as the sender.
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }
        #endregion

        #region ○●PreviewMouse

        /// <summary>
        /// Returns true when position (in combo box coordinates) lands on an Image. It first checks
        /// the selection box itself, reporting the selected item with isSelectedViewItem true, then
        /// checks each realized drop-down container. The image's Tag is returned as portName.
        /// </summary>
        private bool TryFindViewItem(Point position, out ViewItem viewItem, out string portName, out bool isSelectedViewItem)
        {
            HitTestResult hitTestResult;
            hitTestResult = VisualTreeHelper.HitTest(this.comboBox, position);

            if (hitTestResult != null)
            {
                Image image;
                image = hitTestResult.VisualHit as Image;

                if (image != null)
                {
                    viewItem = (ViewItem)this.comboBox.SelectedItem;
                    portName = (string)image.Tag;
                    isSelectedViewItem = true;
                    return true;
                }
            }

            ItemContainerGenerator itemContainerGenerator;
            itemContainerGenerator = this.comboBox.ItemContainerGenerator;

            for (int index = 0; index < this.comboBox.Items.Count; index++)
            {
                // Containers exist only for realized items, so entries never generated (for
                // example before the drop-down first opens) are skipped.
                var comboBoxItem = (ComboBoxItem)itemContainerGenerator.ContainerFromIndex(index);
                if (comboBoxItem == null)
                {
                    continue;
                }

                // Converts the point into the container's own coordinates before hit testing it.
                Point comboBoxItemPosition = this.comboBox.TranslatePoint(position, comboBoxItem);
                HitTestResult hitTestResult1;
                hitTestResult1 = VisualTreeHelper.HitTest(comboBoxItem, comboBoxItemPosition);

                if (hitTestResult1 != null)
                {
                    Image image;
                    image = hitTestResult1.VisualHit as Image;

                    if (image != null)
                    {
                        viewItem = (ViewItem)comboBoxItem.Content;
                        portName = (string)image.Tag;
                        isSelectedViewItem = false;
                        return true;
                    }
                }
            }

            // No image was hit: all outputs are reset so the out contract holds.
            viewItem = null;
            portName = null;
            isSelectedViewItem = false;
            return false;
        }

        /// <summary>
        /// Depth-first search of the visual tree below element, returning the first FigureBoxItem
        /// found or null.
        /// </summary>
        private FigureBoxItem FindFigureBoxItem(DependencyObject element)
        {
            for (int childIndex = 0, childCount = VisualTreeHelper.GetChildrenCount(element); childIndex < childCount; childIndex++)
            {
                DependencyObject childElement = VisualTreeHelper.GetChild(element, childIndex);

                var boxItem = childElement as FigureBoxItem;
                if (boxItem != null)
                {
                    return boxItem;
                }

                FigureBoxItem figureBoxItem;
                figureBoxItem = this.FindFigureBoxItem(childElement);
                if (figureBoxItem != null)
                {
                    return figureBoxItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Asks the item for the image registered under name and forces its Opacity binding to
        /// re-read its source, because ViewItem raises no change notifications.
        /// </summary>
        private static void UpdateVisibility(FigureBoxItem figureBoxItem, string name)
        {
            var image = figureBoxItem.GetImage(name);
            var bindingExpression = image.GetBindingExpression(OpacityProperty);
            bindingExpression.UpdateTarget();
        }

        /// <summary>
        /// Refreshes every visible copy of the clicked entry: its drop-down container when the
        /// click was in the list, and the selection box when the click was there or the entry is
        /// the selected one.
        /// </summary>
        private void UpdateVisibility(ViewItem viewItem, string portName, bool isSelectedViewItem)
        {
            if (isSelectedViewItem == false)
            {
                ItemContainerGenerator itemContainerGenerator;
                itemContainerGenerator = this.comboBox.ItemContainerGenerator;

                var comboBoxItem = (ComboBoxItem)itemContainerGenerator.ContainerFromItem(viewItem);
                FigureBoxItem figureBoxItem;
                figureBoxItem = this.FindFigureBoxItem(comboBoxItem);

                UpdateVisibility(figureBoxItem, portName);
            }

            if (isSelectedViewItem || (object)viewItem == this.comboBox.SelectedItem)
            {
                FigureBoxItem figureBoxItem;
                // Searching from this finds the FigureBoxItem in the combo box's own template,
                // since drop-down containers live in a separate popup visual tree.
                figureBoxItem = this.FindFigureBoxItem(this);

                UpdateVisibility(figureBoxItem, portName);
            }
        }

        /// <summary>
        /// Swallows the press on an entry image so the combo box neither opens nor selects. The
        /// exception is the selection box image while the drop-down is open, where the press passes
        /// through.
        /// </summary>
        private void comboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.StyleSettingIsEnabled)
            {
                Point position;
                position = e.GetPosition(this.comboBox);

                ViewItem viewItem;
                string portName;
                bool isSelectedViewItem;
                if (this.TryFindViewItem(position, out viewItem, out portName, out isSelectedViewItem))
                {
                    if (isSelectedViewItem == false || this.comboBox.IsDropDownOpen == false)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// On release over an entry image, runs a model edit that may toggle that entry's
        /// visibility, then refreshes the image and the commands.
        /// </summary>
        private void comboBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.StyleSettingIsEnabled)
            {
                Point position;
                position = e.GetPosition(this.comboBox);

                ViewItem viewItem;
                string portName;
                bool isSelectedViewItem;
                if (this.TryFindViewItem(position, out viewItem, out portName, out isSelectedViewItem))
                {
                    FigureMap figureMap;
                    figureMap = this.Model.FigureMap;

                    // Null for the root entry, which selects the RootIsVisible branch below.
                    var figureItemCopy = viewItem.FigureItem;

                    // BeginUpdate/BeginEdit are always paired with EndEdit/EndUpdate below,
                    // including when nothing changes and the edit is discarded.
                    this.Model.BeginUpdate();

                    this.Model.BeginEdit(Properties.Resources.EditingFigure);

                    bool isEdited = false;

                    // Only an image whose Tag equals the empty string toggles visibility; any
                    // other tag leaves isEdited false.
                    if (portName == "")
                    {
                        // The ViewItem's own flag is flipped first, and its new value is then
                        // copied to the model object.
                        viewItem.IsVisible = !viewItem.IsVisible;
                        isEdited = true;
                    }

                    if (isEdited)
                    {
                        if (figureItemCopy != null)
                        {
                            figureItemCopy.IsVisible = viewItem.IsVisible;
                        }
                        else
                        {
                            figureMap.RootIsVisible = viewItem.IsVisible;
                        }

                        // Run only after an actual change, before the edit is closed.
                        figureMap.RegulateModel();
                    }
                    else
                    {
                        this.Model.DiscardEdit();
                    }

                    this.Model.EndEdit();

                    // The flag tells the model whether this update changed anything.
                    this.Model.EndUpdate(isEdited);

                    // Without an edit the release is left unhandled, so normal combo box handling
                    // continues.
                    if (isEdited == false)
                    {
                        return;
                    }

                    e.Handled = true;
                    this.UpdateVisibility(viewItem, portName, isSelectedViewItem);

                    foreach (CommandManager commandManager in this.Model.CommandManagers)
                    {
                        // Every command manager of the model refreshes, so command states reflect
                        // the new visibility.
                        commandManager.RefreshCommand();
                    }
                }
            }
        }

        #endregion

        #region ○●事項ボタン

        private void isIndependentButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsIndependentButtonClick != null)
            {
                IsIndependentButtonClick(this, e);
            }
        }

        public event RoutedEventHandler IsIndependentButtonClick;

        #endregion

        #region ○●getFromElementButton_Click

        public event RoutedEventHandler GetFromElementButtonClick;

        private void getFromElementButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.GetFromElementButtonClick != null)
            {
                this.GetFromElementButtonClick(this, e);
            }
        }

        #endregion

        #region ○●settingMenuItem_Click

        private void settingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the settings dialog modally for the current model and section, preselecting
            // the current key and owned by this control's window.
            var settingDialog = new FigureSettingDialog(this.Model, this.Section)
            {
                SelectedValue = this.SelectedValue,
                Owner = WindowUtility.GetWindowFromVisual(this)
            };

            settingDialog.ShowDialog();
            SideRibbon.LoseFocus(this);
        }

        #endregion

        #endregion

        #region ●ViewItem

        /// <summary>
        /// Display entry for one figure or for the root. The key is null for the root. Visibility
        /// is a mutable copy taken at construction, and the mouse handlers write it back to the
        /// model.
        /// </summary>
        private sealed class ViewItem
        {
            readonly uint? key;
            readonly FigureItem figureItem;
            bool isVisible;
            readonly string name;

            /// <summary>
            /// The root has no key and no FigureItem; its visibility comes from the figure map's
            /// RootIsVisible.
            /// </summary>
            static public ViewItem CreateRoot(FigureMap figureMap)
            {
                return new ViewItem(null, null, figureMap.RootIsVisible, FigureItem.RootName);
            }

            public ViewItem(uint key, FigureItem figureItem)
                : this(key, figureItem, figureItem.IsVisible, figureItem.Name)
            {
            }

            ViewItem(uint? key, FigureItem figureItem, bool isVisible, string name)
            {
                this.key = key;
                this.figureItem = figureItem;
                this.isVisible = isVisible;
                this.name = name;
            }

            public uint? Key { get { return this.key; } }

            public FigureItem FigureItem { get { return this.figureItem; } }

            public bool IsVisible { get { return this.isVisible; } set { this.isVisible = value; } }

            public string Name { get { return this.name; } }

            #region ○object のオーバーライド

            #region ●GetHashCode

            /// <summary>
            /// Combines key, visibility and name, the same fields Equals compares; a null key
            /// hashes to 0 under Nullable semantics.
            /// </summary>
            public int GetHashCode()
            {
                return this.Key.GetHashCode() ^ this.IsVisible.GetHashCode() ^ this.Name.GetHashCode();
            }

            #endregion

            #region ●Equals

            /// <summary>
            /// Overload taking a ViewItem, called directly by ViewItemComparer; two entries are
            /// equal when key, visibility and name all match.
            /// </summary>
            public bool Equals(ViewItem obj)
            {
                return this.Key == obj.Key && this.IsVisible == obj.IsVisible && this.Name == obj.Name;
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Maps between a uint? figure key and an index into the ItemCollection passed as the
        /// converter parameter.
        /// </summary>
        private class SelectedValueConverter : IValueConverter
        {
            #region ● IValueConverter メンバ

            /// <summary>
            /// Returns the position of the first item whose key matches, counting in view order.
            /// For keys [null, 3, 5], value 5 gives 2, and value 7 matches nothing, so the loop
            /// finishes and returns 3, the item count.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var selectedValue = (uint?)value;

                // Any target other than int yields null.
                if (targetType != typeof(int))
                {
                    return null;
                }

                var items = (ItemCollection)parameter;
                int index = 0;
                foreach (ViewItem viewItem in items)
                {
                    if (viewItem.Key == selectedValue)
                    {
                        return index;
                    }

                    index++;
                }

                return index;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var selectedIndex = (int)value;

                if (targetType != typeof(uint?))
                {
                    return null;
                }

                var items = (ItemCollection)parameter;

                // -1 means nothing is selected, so no key is written back.
                if (selectedIndex == -1)
                {
                    return null;
                }

                // Index lookup uses the same filtered, sorted view that Convert counted through.
                var viewItem = (ViewItem)items.GetItemAt(selectedIndex);
                return viewItem.Key;
            }

            #endregion
        }

        /// <summary>
        /// Lets UpdateContents compare old and new entry lists by content rather than by reference,
        /// delegating to ViewItem's typed Equals and its GetHashCode.
        /// </summary>
        private sealed class ViewItemComparer : IEqualityComparer<ViewItem>
        {
            #region ● IEqualityComparer<ViewItem> メンバ

            public int GetHashCode(ViewItem obj)
            {
                return obj.GetHashCode();
            }

            public bool Equals(ViewItem x, ViewItem y)
            {
                return x.Equals(y);
            }

            #endregion
        }
        #endregion
    }
}
