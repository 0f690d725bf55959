/*
 * Edits the model's pen thickness map in a WPF dialog, where each entry pairs a key with a color
 * and a thickness. When the window loads it opens an update and edit session on both the map and
 * the model. Editor changes go straight into the map's items through ItemView wrappers. OK commits
 * the session, while any other close discards it. ItemViewCollection mirrors the map, so Add and
 * Remove update both. IsInUse builds a cached set of keys referenced by layers, elements and
 * materials, and that set blocks deleting or rekeying those entries.
 */
namespace CyteNo.TrendX.VisualModel.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Collections.Extended;
    using CyteNo.TrendX.ApplicationFramework;
    using CyteNo.TrendX.Controls;
    using CyteNo.TrendX.Data.NotationManager.UI;
    using CyteNo.TrendX.Data.NotationManager;

    public sealed partial class PenThicknessSettingDialog : Window
    {
        readonly Model model;
        readonly ItemViewCollection views;
        /// <summary>
        /// Holds the key to preselect when the dialog loads, and after OK holds the list box's
        /// selected value.
        /// </summary>
        uint? selectedValue;
        /// <summary>
        /// True while listBox_SelectionChanged pushes values into the editors, so their change
        /// handlers don't write those values back into every selected item.
        /// </summary>
        bool inUpdate;
        /// <summary>
        /// Built on the first IsInUse call and reused for the rest of the dialog's life.
        /// </summary>
        HashSet<uint> pens;

        /// <summary>
        /// The view collection is filled from the map's current contents here, before Loaded opens
        /// the update session.
        /// </summary>
        public PenThicknessSettingDialog(Model model)
        {
            InitializeComponent();
            if (model != null)
                NotationUIService.SetNotationManager(this, model.NotationManager);
            this.model = model;
            this.views = new ItemViewCollection(this);
        }

        internal PenThicknessMap PenThicknessMap
        {
            get { return this.model.PenThicknessMap; }
        }

        IEnumerable<ItemView> SelectedItems
        {
            get { return this.listBox.SelectedItems.Cast<ItemView>(); }
        }

        public uint? SelectedValue
        {
            get { return this.selectedValue; }
            set { this.selectedValue = value; }
        }

        /// <summary>
        /// Opens the map, then the model, then a named edit; EndUpdate closes them in reverse
        /// order.
        /// </summary>
        void BeginUpdate()
        {
            this.PenThicknessMap.BeginUpdate();
            this.model.BeginUpdate();
            this.model.BeginEdit(ApplicationProperties.MenuItemSettingPenThickness);
        }

        /// <summary>
        /// When not applying, DiscardEdit runs before EndEdit so the edit's changes are rolled back
        /// before the session ends.
        /// </summary>
        void EndUpdate(bool applyEdit)
        {
            if (!applyEdit)
                this.model.DiscardEdit();
            this.model.EndEdit();
            this.model.EndUpdate(applyEdit);
            this.PenThicknessMap.EndUpdate(applyEdit);
        }

        /// <summary>
        /// A null key lets the map choose the key. The map is updated first so the view is created
        /// with the key the map actually holds.
        /// </summary>
        ItemView Add(uint? key, PenThicknessItem item)
        {
            uint k;
            if (!key.HasValue)
                k = this.PenThicknessMap.Add(item);
            else
            {
                k = key.Value;
                this.PenThicknessMap.Add(k, item);
            }
            return this.views.Add(k, item);
        }

        /// <summary>
        /// Each key is taken out of both the view list and the map; a key with no view is skipped
        /// by the view collection.
        /// </summary>
        void Remove(IEnumerable<uint> keys)
        {
            foreach (var key in keys)
            {
                this.views.Remove(key);
                this.PenThicknessMap.Remove(key);
            }
        }

        /// <summary>
        /// Gathers into one set the regular pen of every layer, pens collected from the Main, Part
        /// and Symbol element blocks, and pen thicknesses of the 2D and 3D materials found in those
        /// same blocks. Callers pass map keys, which are compared against this set.
        /// </summary>
        internal bool IsInUse(uint lineThickness)
        {
            if (this.pens == null)
            {
                this.pens = new HashSet<uint>();
                var ths = this.model.LayerMap.Select(lay => lay.Value.RegularPenThickness);
                this.pens.UnionWith(ths);

                var mats = new List<Material>();
                var l2 = new GetPensElementOperation(this.pens, null, null, false);
                var f2 = new GetMaterial2DElementOperation(mats, false);
                var f3 = new GetMaterial3DElementOperation(mats, false);

                ElementIteratorFilter elemFilter = ElementIteratorFilter.DefaultIgnoreNothing;
                this.model.ElementBlocks.Main.Operate(l2, elemFilter);
                this.model.ElementBlocks.Part.Operate(l2, elemFilter);
                this.model.ElementBlocks.Symbol.Operate(l2, elemFilter);

                this.model.ElementBlocks.Main.Operate(f2, elemFilter);
                this.model.ElementBlocks.Part.Operate(f2, elemFilter);
                this.model.ElementBlocks.Symbol.Operate(f2, elemFilter);

                this.model.ElementBlocks.Main.Operate(f3, elemFilter);
                this.model.ElementBlocks.Part.Operate(f3, elemFilter);
                this.model.ElementBlocks.Symbol.Operate(f3, elemFilter);

                var pen = mats.SelectMany(mat => mat.GetPenThicknesses());
                this.pens.UnionWith(pen);
            }
            return this.pens.Contains(lineThickness);
        }

        /// <summary>
        /// Example: with SelectedValue 5 and only 3 items, nothing is selected; with no requested
        /// value the first item is selected. Focus moves on to the next control when the list is
        /// empty.
        /// </summary>
        void this_Loaded(object sender, RoutedEventArgs e)
        {
            BeginUpdate();
            this.listBox.ItemsSource = this.views;
            uint? selected = this.SelectedValue;
            if (selected.HasValue)
            {
                if (selected.Value < this.listBox.Items.Count)
                {
                    this.listBox.SelectedValue = selected.Value;
                    this.listBox.ScrollIntoView(this.listBox.SelectedItem);
                }
            }
            else if (this.listBox.Items.Count != 0)
                this.listBox.SelectedIndex = 0;

            if (this.listBox.HasItems)
                ControlHelper.ListBoxSetFocus(this.listBox, true);
            else
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// okButton_Click commits and sets DialogResult to true before the window closes. Any other
        /// close, such as Cancel or the close box, rolls the edit back here.
        /// </summary>
        void this_Closed(object sender, EventArgs e)
        {
            if (!(this.DialogResult ?? false))
                this.EndUpdate(false);
        }

        /// <summary>
        /// UniformValue collects each property over the selection. Keys below PenThicknesses.Count
        /// count as special, and selecting any of them disables delete, key and thickness editing.
        /// The key is shown one-based, so key 0 displays as 1. inUpdate is reset in finally even if
        /// a control throws.
        /// </summary>
        void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var key = new UniformValue<uint>();
            var color = new UniformValue<uint>();
            var thickness = new UniformValue<double>();
            var hasSpecialValue = false;

            foreach (var item in this.SelectedItems)
            {
                key.Add(item.Key);
                color.Add(item.Color);
                thickness.Add(item.Thickness);
                if (item.Key < PenThicknesses.Count)
                    hasSpecialValue = true;
            }

            this.inUpdate = true;
            try
            {
                this.deleteButton.IsEnabled = this.keyLabel.IsEnabled = this.keyPanel.IsEnabled =
                this.thicknessLabel.IsEnabled = this.thicknessTextBox.IsEnabled = !hasSpecialValue;
                this.keyTextBox.Length = key.Value + 1;
                if (color.IsSingular)
                    this.colorComboBox.SelectedColor = ColorType.FromArgb(color.SingularValue);
                else
                    this.colorComboBox.InternalSelectedColor = null;
                this.thicknessTextBox.Value = thickness.Value;
            }
            finally
            {
                this.inUpdate = false;
            }
        }

        /// <summary>
        /// The item is inserted first so the map can assign its key. Its thickness is then set on
        /// the same shared object: a key inside the standard range gets that standard thickness,
        /// and any other key gets Thickness013.
        /// </summary>
        void addButton_Click(object sender, RoutedEventArgs e)
        {
            var item = new PenThicknessItem();
            var view = this.Add(null, item);
            if (view.Key >= PenThicknesses.Count)
                item.Thickness = PenThicknesses.Thickness013;
            else
                item.Thickness = PenThicknesses.GetValue(view.Key);
            this.listBox.SelectedValue = view.Key;
            this.listBox.ScrollIntoView(view);
        }

        /// <summary>
        /// If any selected key is in use, nothing is deleted. Otherwise the same index is
        /// reselected, clamped to the new last item. Example: deleting index 4 of 5 items selects
        /// index 3, and an emptied list keeps no selection.
        /// </summary>
        void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            var index = this.listBox.SelectedIndex;
            var keys = this.SelectedItems.Select(item => item.Key).ToArray();
            if (keys.Any(key => this.IsInUse(key)))
            {
                TrendXApplication.MessageBox(this, ApplicationProperties.MessageBoxLineThicknessUsed, MessageBoxButton.OK, MessageBoxImage.Hand);
                ControlHelper.ListBoxSetFocus(this.listBox, true);
            }
            else
            {
                this.Remove(keys);
                if (index >= this.listBox.Items.Count)
                    index = this.listBox.Items.Count - 1;
                if (index >= 0)
                    this.listBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Shifts every selected entry by one offset so that the smallest selected key lands on the
        /// one-based key typed by the user. If any selected key is in use, the whole move is
        /// refused.
        /// </summary>
        void applyKeyButton_Click(object sender, RoutedEventArgs e)
        {
            var list = new Dictionary<uint, PenThicknessItem>();
            foreach (var item in this.SelectedItems)
                list.Add(item.Key, item.Item);

            var minKey = uint.MaxValue;
            var selectedKeys = new UniformValue<uint>();
            var inUse = false;
            foreach (var kvp in list)
            {
                var key = kvp.Key;
                inUse = this.IsInUse(key);
                if (inUse)
                    break;
                selectedKeys.Add(key);
                if (key < minKey)
                    minKey = key;
            }

            if (inUse)
            {
                TrendXApplication.MessageBox(this, ApplicationProperties.MessageBoxLineThicknessUsed, MessageBoxButton.OK, MessageBoxImage.Hand);
                ControlHelper.ListBoxSetFocus(this.listBox, true);
                return;
            }

            if (selectedKeys.IsNone)
                return;

            if (!this.keyTextBox.Length.HasValue)
                return;

            var result = this.keyTextBox.ValidationRule.Validate(this.keyTextBox.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!result.IsValid)
            {
                TrendXApplication.MessageBox(this, ApplicationProperties.ExceptionInvalidInput + result.ErrorContent.ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
                return;
            }

            // Example: with keys 10 and 12 selected and 6 typed, the target is 5, diffKey is -5,
            // and the new keys are 5 and 7. If the offset is zero, nothing changes.
            var diffKey = (int)this.keyTextBox.Length.Value - 1 - (int)minKey;
            if (diffKey == 0)
                return;

            var cnt = 0;
            string msg = null;
            // Collects target keys that are occupied in the map by entries outside the selection.
            // Targets held by other selected entries are allowed, because those entries move too.
            foreach (var kvp in list)
            {
                var newKey = (uint)(kvp.Key + diffKey);
                if (list.ContainsKey(newKey))
                    continue;
                if (!this.PenThicknessMap.ContainsKey(newKey))
                    continue;
                cnt++;
                if (cnt != 1)
                    msg += ',';
                // The eleventh conflict appends the end marker instead of a number, so at most ten
                // one-based keys are listed.
                if (cnt > 10)
                {
                    msg += ApplicationProperties.ExceptionInvalidEnd;
                    break;
                }
                msg += (newKey + 1).ToString();
            }

            if (cnt != 0)
            {
                TrendXApplication.MessageBox(this, ApplicationProperties.ExceptionInvalidMessage + msg, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
                return;
            }

            // Removes all moved entries before re-adding any of them. Otherwise a shift such as
            // keys 3 and 4 moving up by 1 would collide with an entry not yet moved.
            this.Remove(list.Keys);

            PenThicknessSettingDialog.ItemView firstView = null;
            foreach (var kvp in list)
            {
                var key = (uint)(kvp.Key + diffKey);
                var view = this.Add(key, kvp.Value);
                this.listBox.SelectedItems.Add(view);
                // Remembers the view that came from minKey so the list scrolls to the lowest moved
                // entry.
                if (kvp.Key == minKey)
                    firstView = view;
            }
            this.listBox.ScrollIntoView(firstView);
        }

        /// <summary>
        /// While the key box has focus, Enter triggers the key change instead of OK.
        /// </summary>
        void keyTextBox_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault = true;
            this.okButton.IsDefault = false;
        }

        void keyTextBox_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault = false;
            this.okButton.IsDefault = true;
        }

        /// <summary>
        /// Skipped during selection sync, and also when the combo holds no single color, as it does
        /// for a mixed selection. Otherwise the chosen color is written to every selected item.
        /// </summary>
        void colorComboBox_SelectedColorChanged(object sender, ColorChangedEventArgs args)
        {
            if (this.inUpdate)
                return;

            var color = this.colorComboBox.InternalSelectedColor;
            if (color == null)
                return;

            var argb = ColorType.ToArgb(this.colorComboBox.SelectedColor);
            foreach (var listItem in this.SelectedItems)
                listItem.Color = argb;
        }

        /// <summary>
        /// An empty thickness box is applied as 0 to every selected item.
        /// </summary>
        void thicknessTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {

            if (this.inUpdate)
                return;

            double? value = this.thicknessTextBox.Value;
            if (!value.HasValue)
                value = 0;
            foreach (var listItem in this.SelectedItems)
                listItem.Thickness = value.Value;
        }

        /// <summary>
        /// Bindings must validate first. The edit is committed before the UI contents are
        /// refreshed, and DialogResult is set last so Closed does not discard the edit.
        /// </summary>
        void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidationCheckHelper.Validate(this, true))
                return;
            this.SelectedValue = this.listBox.SelectedValue;
            this.EndUpdate(true);
            UIContentsManager.UpdateElementsFromContents(ViewControl.UIContents);
            this.DialogResult = true;
        }

        static UINotationLoop thicknessNotationLoop;

        /// <summary>
        /// Created on first use and shared by all dialogs: a single notation in millimeters with
        /// two decimals.
        /// </summary>
        public static UINotationLoop ThicknessNotationLoop
        {
            get
            {
                if (thicknessNotationLoop == null)
                    thicknessNotationLoop = new UINotationLoop(new[] { new DecimalUINotation(Measures.Millimeter, 2) });
                return thicknessNotationLoop;
            }
        }

        /// <summary>
        /// Wraps one map key and its item. Setters write through to the shared PenThicknessItem and
        /// raise change notifications so the list redraws.
        /// </summary>
        sealed class ItemView : System.ComponentModel.INotifyPropertyChanged
        {
            readonly PenThicknessSettingDialog dialog;
            readonly uint key;
            readonly PenThicknessItem item;
            Nullable<bool> isInUse;

            public ItemView(PenThicknessSettingDialog dialog, uint key, PenThicknessItem item)
            {
                this.dialog = dialog;
                this.key = key;
                this.item = item;
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public uint Key
            {
                get { return this.key; }
            }

            public PenThicknessItem Item
            {
                get { return this.item; }
            }

            public uint Color
            {
                get { return this.Item.Color; }
                set { this.Item.Color = value; this.RaisePropertyChanged(ApplicationProperties.MenuItemSettingLineColor); }
            }

            public double Thickness
            {
                get { return this.Item.Thickness; }
                // DeviceThickness depends on Thickness, so both properties are raised.
                set { this.Item.Thickness = value; this.RaisePropertyChanged("Thickness"); this.RaisePropertyChanged("DeviceThickness"); }
            }

            public double DeviceThickness
            {
                // Capped at 20 so a very thick pen's preview stays within the row.
                get { return Math.Min(this.Item.DeviceThickness, 20); }
            }

            /// <summary>
            /// Cached per view. The key is read-only, and a rekeyed entry gets a new view, so the
            /// cache stays tied to one key.
            /// </summary>
            public bool IsInUse
            {
                get
                {
                    if (this.isInUse == null)
                        this.isInUse = this.dialog.IsInUse(this.Key);
                    return this.isInUse.Value;
                }
            }

            void RaisePropertyChanged(string name)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Remove does a linear search and removes only the first view with the key; an absent key
        /// does nothing.
        /// </summary>
        sealed class ItemViewCollection : System.Collections.ObjectModel.ObservableCollection<ItemView>
        {
            readonly PenThicknessSettingDialog dialog;

            public ItemViewCollection(PenThicknessSettingDialog dialog)
            {
                this.dialog = dialog;
                foreach (var kvp in dialog.PenThicknessMap)
                    Add(kvp.Key, kvp.Value);
            }

            public PenThicknessSettingDialog.ItemView Add(uint key, PenThicknessItem item)
            {
                var view = new PenThicknessSettingDialog.ItemView(this.dialog, key, item);
                this.Add(view);
                return view;
            }

            public void Remove(uint key)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Key == key)
                    {
                        this.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }
}
