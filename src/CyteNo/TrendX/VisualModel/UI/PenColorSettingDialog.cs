/*
 * Edits the model's pen color table in a window whose list is bound to an observable collection of
 * `ItemView` wrappers built from that table. `Loaded` opens update and edit scopes on the table
 * and the model. Every add, delete and key move then writes straight into the table and the
 * collection, which share the same `PenColorItem` objects. OK validates, commits those scopes and
 * refreshes the UI contents; any other close discards them. A lazily built set of pen color IDs
 * referenced by layers, elements, materials and fonts blocks deleting or moving colors that are in
 * use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// PenColorSettingDialog.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class PenColorSettingDialog : Window
    {
        /// <summary>
        /// Binding row for one table entry, pairing its key with the shared `PenColorItem`. Changes
        /// to `Color` raise notifications so the list redraws the swatch.
        /// </summary>
        private sealed class ItemView : INotifyPropertyChanged
        {
            private readonly PenColorSettingDialog dialog;

            public ItemView(PenColorSettingDialog dialog, uint key, PenColorItem item)
            {
                this.dialog = dialog;
                this.key = key;
                this.item = item;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void RaisePropertyChanged(string name)
            {
                if (PropertyChanged == null)
                    return;

                PropertyChangedEventArgs args = new PropertyChangedEventArgs(name);

                PropertyChanged(this, args);
            }

            private readonly uint key;
            public uint Key { get { return this.key; } }

            private readonly PenColorItem item;
            public PenColorItem Item { get { return this.item; } }

            /// <summary>
            /// Writes into the shared item, so the table sees the new color at once. It raises
            /// `DeviceColor` as well because that value is read from the same item.
            /// </summary>
            public uint Color
            {
                get { return this.Item.Color; }
                set
                {
                    this.Item.Color = value;
                    this.RaisePropertyChanged("Color");
                    this.RaisePropertyChanged("DeviceColor");
                }
            }

            public System.Windows.Media.Color DeviceColor { get { return this.Item.DeviceColor; } }

            /// <summary>
            /// Null until first read; after that the answer from the dialog's usage set is kept for
            /// this row.
            /// </summary>
            private bool? isInUse;
            public bool IsInUse
            {
                get
                {
                    if (isInUse == null)
                    {
                        isInUse = dialog.IsInUse(this.Key);
                    }
                    return isInUse.Value;
                }
            }
        }

        /// <summary>
        /// Filled once, in the table's enumeration order, from the dialog's table when constructed.
        /// Later changes come only through `AddItem` and `RemoveItem`.
        /// </summary>
        private sealed class ItemCollection : ObservableCollection<PenColorSettingDialog.ItemView>
        {
            public ItemCollection(PenColorSettingDialog dialog)
            {
                this.dialog = dialog;
                foreach (KeyValuePair<uint, PenColorItem> item in dialog.PenColorMap)
                {
                    this.AddItem(item.Key, item.Value);
                }
            }

            private readonly PenColorSettingDialog dialog;

            public ItemView AddItem(uint penColorID, PenColorItem item)
            {
                ItemView ret = new ItemView(this.dialog, penColorID, item);
                this.Add(ret);
                return ret;
            }

            /// <summary>
            /// Linear search by key that removes the first match and returns quietly when no row
            /// has that key.
            /// </summary>
            public void RemoveItem(uint penColorID)
            {
                int ii;
                ItemView item;
                for (ii = 0; ; ++ii)
                {
                    if (ii >= this.Count)
                        return;
                    item = this[ii];
                    if (item.Key == penColorID)
                        break;
                }
                this.RemoveAt(ii);
            }
        }

        private readonly Model model;
        private readonly ItemCollection itemCollection;

        private uint? selectedValue;
        /// <summary>
        /// True while `listBox_SelectionChanged` pushes values into the controls, so
        /// `colorComboBox_SelectedColorChanged` does not write them back to the items.
        /// </summary>
        private bool isNowAutoSetting;
        /// <summary>
        /// Set of pen color IDs found in use, built on the first `IsInUse` call and reused for the
        /// rest of the dialog's life.
        /// </summary>
        private HashSet<uint> isInUse;

        public PenColorSettingDialog(Model model)
        {
            InitializeComponent();
            this.model = model;
            this.itemCollection = new ItemCollection(this);
        }

        internal PenColorMap PenColorMap
        {
            get { return model.PenColorMap; }
        }

        private IEnumerable<PenColorSettingDialog.ItemView> SelectedItems
        {
            get { return this.listBox.SelectedItems.Cast<PenColorSettingDialog.ItemView>(); }
        }

        /// <summary>
        /// Key to preselect when the dialog loads. After OK it holds the list's selected key, or
        /// null if nothing was selected.
        /// </summary>
        public uint? SelectedValue
        {
            get { return selectedValue; }
            set { selectedValue = value; }
        }

        /// <summary>
        /// Opens nested scopes in a fixed order: table update, model update, then a named edit
        /// step. `EndEdit` closes them in reverse.
        /// </summary>
        private void BeginEdit()
        {
            this.PenColorMap.BeginUpdate();
            model.BeginUpdate();
            model.BeginEdit(Properties.Resources.SettingPenColor);
        }

        /// <summary>
        /// On failure, the edit is discarded before it is closed, so every table change made while
        /// the dialog was open is rolled back.
        /// </summary>
        private void EndEdit(bool isSucceeded)
        {
            if (isSucceeded == false)
            {
                model.DiscardEdit();
            }

            model.EndEdit();
            model.EndUpdate(isSucceeded);
            this.PenColorMap.EndUpdate(isSucceeded);
        }

        /// <summary>
        /// With a null key the table picks the new key; otherwise the given key is used. Either way
        /// the same item object goes into both the table and the list.
        /// </summary>
        private ItemView CreateItem(uint? key, PenColorItem item)
        {
            uint itemKey;

            if (key == null)
            {
                itemKey = this.PenColorMap.Add(item);
            }
            else
            {
                itemKey = key.Value;
                PenColorMap.Add(itemKey, item);
            }

            return itemCollection.AddItem(itemKey, item);
        }
        /// <summary>
        /// Removes each key from both the list and the table so the two stay in step.
        /// </summary>
        private void RemoveItems(IEnumerable<uint> keys)
        {
            foreach (uint key in keys)
            {
                itemCollection.RemoveItem(key);
                PenColorMap.Remove(key);
            }
        }

        /// <summary>
        /// On the first call, collects every referenced pen color ID into `isInUse`. Sources are
        /// layer regular pens, element pens, pen colors of 2D and 3D materials, and font pen
        /// colors, each walked over the main, part and symbol blocks with the same filter.
        /// </summary>
        internal bool IsInUse(uint key)
        {
            if (this.isInUse == null)
            {
                this.isInUse = new HashSet<uint>();
                IEnumerable<uint> a = model.LayerMap.Select((KeyValuePair<uint, LayerItem> lay) => lay.Value.RegularPenColor);
                HashSet<uint> selecting = new HashSet<uint>();
                List<Material> mats = new List<Material>();
                GetPensElementOperation gpe = new GetPensElementOperation(null, null, this.isInUse, false);
                GetMaterial2DElementOperation gm2 = new GetMaterial2DElementOperation(mats, false);
                GetMaterial3DElementOperation gm3 = new GetMaterial3DElementOperation(mats, false);
                GetFontElementOperation gfe = new GetFontElementOperation();
                // Reads each element's font pen color, if it has one, into `selecting`. A false
                // result from the element is passed back unchanged.
                ActionElementOperation om = new ActionElementOperation(false, false, false, (elem, op, mod) =>
                {
                    if (elem.Operate(gfe, mod) == false)
                    {
                        return false;
                    }
                    uint? ppc = gfe.PenColor.Value;
                    if (ppc != null)
                    {
                        selecting.Add(ppc.Value);
                    }
                    // Clears the collected value so the next element is read on its own.
                    gfe.PenColor.Reset();
                    return true;
                });
                ElementIteratorFilter filter =
                    ElementIteratorFilter.MainIncluded |
                    ElementIteratorFilter.PartIncluded |
                    ElementIteratorFilter.SymbolIncluded;
                model.ElementBlocks.Main.Operate(gpe, filter);
                model.ElementBlocks.Part.Operate(gpe, filter);
                model.ElementBlocks.Symbol.Operate(gpe, filter);
                model.ElementBlocks.Main.Operate(gm2, filter);
                model.ElementBlocks.Part.Operate(gm2, filter);
                model.ElementBlocks.Symbol.Operate(gm2, filter);
                model.ElementBlocks.Main.Operate(gm3, filter);
                model.ElementBlocks.Part.Operate(gm3, filter);
                model.ElementBlocks.Symbol.Operate(gm3, filter);
                model.ElementBlocks.Main.Operate(om, filter);
                model.ElementBlocks.Part.Operate(om, filter);
                model.ElementBlocks.Symbol.Operate(om, filter);
                // Lazy projection; it is evaluated by the `UnionWith` below, after all material
                // operations have filled `mats`.
                var b = mats.SelectMany(mat => mat.GetPenColors());
                this.isInUse.UnionWith(a);
                this.isInUse.UnionWith(b);
                this.isInUse.UnionWith(selecting);
            }

            return isInUse.Contains(key);
        }

        /// <summary>
        /// Starts the edit scopes before binding, so everything done in the dialog falls inside
        /// them. A null `SelectedValue` selects the first row. Otherwise the key is applied only
        /// when it is smaller than the row count.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            BeginEdit();

            listBox.ItemsSource = itemCollection;

            uint? value = this.SelectedValue;
            if (value == null)
            {
                if (this.listBox.Items.Count != 0)
                {
                    this.listBox.SelectedIndex = 0;
                }
            }
            else if (this.SelectedValue.Value < this.listBox.Items.Count)
            {
                this.listBox.SelectedValue = this.SelectedValue.Value;
                this.listBox.ScrollIntoView(this.listBox.SelectedItem);
            }

            // Focus goes to the list when it has rows; an empty list passes focus to the next
            // control.
            if (this.listBox.HasItems)
            {
                ControlHelper.ListBoxSetFocus(this.listBox, true);
            }
            else
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        /// <summary>
        /// OK has already committed and set `DialogResult` to true. Any other close, such as Cancel
        /// or the close box, rolls the edit back here.
        /// </summary>
        private void this_Closed(object sender, EventArgs e)
        {
            if (this.DialogResult != true)
            {
                EndEdit(false);
            }
        }

        /// <summary>
        /// Gathers the selection's keys and colors into `UniformValue`s. Any key below
        /// `PenColors.Count` is predefined and disables deleting, key editing and recoloring. The
        /// key box shows the key plus one, so key 0 appears as 1.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UniformValue<uint> keys = new UniformValue<uint>();
            UniformValue<uint> colors = new UniformValue<uint>();
            bool isPredefined = false;
            foreach (ItemView item in this.SelectedItems)
            {
                if (item.Key < PenColors.Count)
                    isPredefined = true;
                keys.Add(item.Key);
                colors.Add(item.Color);
            }

            // The flag is cleared in `finally` so a failure while setting controls cannot leave
            // color edits ignored.
            try
            {
                this.isNowAutoSetting = true;
                this.deleteButton.IsEnabled = this.keyLabel.IsEnabled = this.keyPanel.IsEnabled =
                    this.currentColorLabel.IsEnabled = this.colorComboBox.IsEnabled =
                    (isPredefined == false);
                this.keyTextBox.Length = keys.Value + 1u;
                if (colors.IsSingular)
                {
                    this.colorComboBox.SelectedColor = ColorType.FromArgb(colors.SingularValue);
                }
                else
                {
                    this.colorComboBox.InternalSelectedColor = null;
                }
            }
            finally
            {
                this.isNowAutoSetting = false;
            }
        }

        /// <summary>
        /// The table assigns the key. A key inside the predefined range takes its color from the
        /// `PenColors` table; any other key starts black. The new row is then selected and scrolled
        /// into view.
        /// </summary>
        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            PenColorItem item = new PenColorItem();
            ItemView itemView = CreateItem(null, item);

            if (itemView.Key < PenColors.Count)
            {
                item.Color = PenColors.GetValue(itemView.Key);
            }
            else
            {
                item.Color = PenColors.Black;
            }

            this.listBox.SelectedValue = itemView.Key;
            this.listBox.ScrollIntoView(itemView);
        }
        /// <summary>
        /// Refuses the whole deletion if any selected key is in use. Otherwise it reselects the old
        /// index, clamped to the new last row. For example, with 5 rows and index 4 selected,
        /// deleting one leaves index 3 selected; an empty list gives -1 and selects nothing.
        /// </summary>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            int oldIndex = this.listBox.SelectedIndex;
            IEnumerable<ItemView> selectedItems =
                this.listBox.SelectedItems.Cast<ItemView>();
            uint[] keysToDelete = selectedItems.Select(item => item.Key).ToArray();
            if (keysToDelete.Any(key => this.IsInUse(key)))
            {
                TrendXApplication.MessageBox(
                    this,
                    Properties.Resources.CannotRemove,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                ControlHelper.ListBoxSetFocus(this.listBox, true);
                return;
            }

            this.RemoveItems(keysToDelete);

            int lastIndex = this.listBox.Items.Count - 1;
            if (lastIndex < oldIndex)
            {
                oldIndex = lastIndex;
            }
            if (0 <= oldIndex)
            {
                this.listBox.SelectedIndex = oldIndex;
            }
        }

        /// <summary>
        /// Shifts all selected entries by one offset so the lowest selected key lands on the
        /// one-based key typed in the box. The in-use check stops at the first key in use and
        /// rejects the whole move.
        /// </summary>
        private void applyKeyButton_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<uint, PenColorItem> itemsToSet = new Dictionary<uint, PenColorItem>();
            foreach (ItemView item in this.SelectedItems)
            {
                itemsToSet.Add(item.Key, item.Item);
            }

            uint firstKey = uint.MaxValue;
            UniformValue<uint> keys = new UniformValue<uint>();
            bool currentIsInUse = false;
            foreach (KeyValuePair<uint, PenColorItem> item in itemsToSet)
            {
                uint key = item.Key;
                currentIsInUse = this.IsInUse(key);
                if (currentIsInUse)
                    break;
                keys.Add(key);
                if (key < firstKey)
                {
                    firstKey = key;
                }
            }

            if (currentIsInUse)
            {
                TrendXApplication.MessageBox(
                    this,
                    Properties.Resources.CannotRemove,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                ControlHelper.ListBoxSetFocus(this.listBox, true);
                return;
            }

            // Nothing is selected, so there is nothing to move.
            if (keys.IsNone)
                return;

            if (this.keyTextBox.Length == null)
                return;

            ValidationResult result = this.keyTextBox.ValidationRule.Validate(this.keyTextBox.Text, CultureInfo.CurrentCulture);
            if (result.IsValid == false)
            {
                TrendXApplication.MessageBox(
                    this,
                    Properties.Resources.InvalidKey + result.ErrorContent.ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
                return;
            }

            // Offset from the lowest key to the entered key. For selected keys 20 and 22 and an
            // entry of 31, diff is 31 - 1 - 20 = 10, giving new keys 30 and 32. A zero offset
            // means no move.
            int diff = (int)this.keyTextBox.Length.Value - 1 - (int)firstKey;
            if (diff == 0)
                return;

            int duplicateCount = 0;
            string duplicateKeys = null;
            // A target key that is also among the selected keys is allowed, because it is freed by
            // the removal below. Any other existing key is a clash and is reported one-based.
            foreach (KeyValuePair<uint, PenColorItem> item in itemsToSet)
            {
                uint key = (uint)(item.Key + diff);
                if (itemsToSet.ContainsKey(key))
                    continue;
                if (this.PenColorMap.ContainsKey(key) == false)
                    continue;

                ++duplicateCount;
                if (duplicateCount != 1)
                {
                    duplicateKeys += ',';
                }
                // At most ten clashing keys are listed; the eleventh adds the ellipsis after a
                // comma and stops.
                if (10 < duplicateCount)
                {
                    duplicateKeys += Properties.Resources.Ellipsis;
                    break;
                }
                duplicateKeys += (key + 1u).ToString();
            }

            if (duplicateCount != 0)
            {
                TrendXApplication.MessageBox(
                    this,
                    Properties.Resources.KeyAlreadyUsed + duplicateKeys,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
                return;
            }

            // All old keys are removed before any are re-added, so shifted keys that overlap the
            // old range do not collide. Each recreated row is added to the selection.
            this.RemoveItems(itemsToSet.Keys);

            ItemView firstItemView = null;
            foreach (KeyValuePair<uint, PenColorItem> item in itemsToSet)
            {
                uint key = (uint)(item.Key + diff);
                ItemView itemView = this.CreateItem(key, item.Value);
                this.listBox.SelectedItems.Add(itemView);
                if (item.Key == firstKey)
                {
                    firstItemView = itemView;
                }
            }

            this.listBox.ScrollIntoView(firstItemView);
        }

        /// <summary>
        /// While the key box has focus, Enter triggers `applyKeyButton` instead of OK. Leaving the
        /// box gives the default back to OK.
        /// </summary>
        private void keyTextBox_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault = true;
            this.okButton.IsDefault = false;
        }
        private void keyTextBox_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault = false;
            this.okButton.IsDefault = true;
        }

        /// <summary>
        /// Ignores changes made by the code itself, and cases with no concrete color such as a
        /// mixed selection. Otherwise it writes the chosen ARGB to every selected row through
        /// `ItemView.Color`.
        /// </summary>
        private void colorComboBox_SelectedColorChanged(object sender, ColorChangedEventArgs args)
        {
            Color? selectedValue;
            if (this.isNowAutoSetting == false)
            {
                selectedValue = this.colorComboBox.InternalSelectedColor;
                if (selectedValue == null)
                    return;
            }
            else
            {
                return;
            }

            uint argb = ColorType.ToArgb(this.colorComboBox.SelectedColor);
            foreach (ItemView item in this.SelectedItems)
            {
                item.Color = argb;
            }
        }

        /// <summary>
        /// Stops on a validation failure. Otherwise it records the selected key, commits the edit
        /// scopes and refreshes elements from the UI contents. Setting `DialogResult` closes the
        /// window, and `this_Closed` then skips the rollback.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (ValidationCheckHelper.Validate(this, true) == false)
                return;

            this.SelectedValue = this.listBox.SelectedValue as uint?;
            this.EndEdit(true);
            UIContentsManager.UpdateElementsFromContents(ViewControl.UIContents);
            this.DialogResult = true;
        }
    }
}
