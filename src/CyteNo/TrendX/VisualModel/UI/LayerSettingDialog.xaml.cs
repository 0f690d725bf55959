/*
 * Edits a model's layers in a WPF dialog, using one edit session that spans the layer map and the
 * model. On load the session is opened, the list box is filled and a layer is pre-selected.
 * Selection changes copy the selected layers' shared values into the editor controls, and edits in
 * those controls write back to every selected layer, with isUpdating blocking write-back while the
 * controls are being filled. OK validates and commits the session, while closing without a true
 * DialogResult discards it, so BeginLayerEdit must be matched by exactly one EndLayerEdit.
 */
namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed partial class LayerSettingDialog : global::System.Windows.Window
    {
        private readonly Model model;
        /// <summary>
        /// Layer key used on load to choose the initial selection, and overwritten on OK with the
        /// list box's selection so the caller can read it back.
        /// </summary>
        private global::System.Nullable<uint> selectedValue;
        /// <summary>
        /// True only inside the try block of listBox_SelectionChanged; every edit handler returns
        /// early while it is set, so programmatic control updates are not written back to the
        /// layers.
        /// </summary>
        private bool isUpdating;
        public LayerSettingDialog(Model model)
        {
            InitializeComponent(); this.model = model; this.Loaded += new global::System.Windows.RoutedEventHandler(this_Loaded); this.Closed += new global::System.EventHandler(this_Closed);
        }
        private LayerMap LayerMap
        {
            get { return this.model.LayerMap; }
        }
        public global::System.Nullable<uint> SelectedValue
        {
            get { return this.selectedValue; }
            set { this.selectedValue = value; }
        }
        /// <summary>
        /// Opens three nested sessions in a fixed order (layer map, model, model edit);
        /// EndLayerEdit closes them in the reverse order.
        /// </summary>
        private void BeginLayerEdit()
        {
            this.LayerMap.BeginUpdate();
            this.model.BeginUpdate();
            this.model.BeginEdit("");
        }
        /// <summary>
        /// On commit the layer map regulates the model before anything is closed; on cancel the
        /// edit is discarded before EndEdit. The commit flag is passed to both EndUpdate calls.
        /// </summary>
        private void EndLayerEdit(bool commit)
        {
            if (commit)
            {
                this.LayerMap.RegulateModel();
            }
            else
            {
                this.model.DiscardEdit();
            }
            this.model.EndEdit();
            this.model.EndUpdate(commit);
            this.LayerMap.EndUpdate(commit);
        }
        /// <summary>
        /// With no requested key, LayerMap.Add chooses the key and returns it; otherwise the given
        /// key is used as is. The item is registered in the map first and then in the list box
        /// under the same key, and the list box's view is returned.
        /// </summary>
        private LayerListBox.ItemView AddLayer(global::System.Nullable<uint> requestedKey, LayerItem item)
        {
            uint key;
            if (!requestedKey.HasValue)
            {
                key = this.LayerMap.Add(item);
            }
            else
            {
                key = requestedKey.Value; this.LayerMap.Add(key, item);
            }
            return this.layerListBox.Add(key, item);
        }
        /// <summary>
        /// Each key is removed from the list box and then from the map. Callers pass either an
        /// array or a local dictionary's keys, neither of which changes while this loop runs.
        /// </summary>
        private void RemoveLayers(global::System.Collections.Generic.IEnumerable<uint> keys)
        {
            foreach (uint key in keys)
            {
                this.layerListBox.Remove(key);
                this.LayerMap.Remove(key);
            }
        }
        private void this_Loaded(object sender, global::System.Windows.RoutedEventArgs e)
        {
            this.layerListBox.Setup(this.model); this.BeginLayerEdit();
            global::System.Nullable<uint> selectedKey = this.SelectedValue;
            if (selectedKey.HasValue)
            {
                // The stored key is compared with the item count, so a key that is not below the
                // count leaves nothing selected; for example, key 5 with three items selects
                // nothing.
                if (selectedKey.Value < this.layerListBox.Items.Count)
                {
                    this.layerListBox.SelectedValue = new uint?(selectedKey.Value); this.layerListBox.ScrollIntoView(this.layerListBox.SelectedItem);
                }
            }
            else if (this.layerListBox.Items.Count != 0)
            {
                this.layerListBox.SelectedIndex = 0;
            }
            this.penThicknessComboBox.UpdateContents(this.model); this.penDashStyleComboBox.UpdateContents(this.model); this.penColorComboBox.UpdateContents(this.model);
            // Focus goes to the list when it has items; otherwise it moves to the next focusable
            // element.
            if (this.layerListBox.HasItems)
            {
                global::CyteNo.TrendX.Controls.ControlHelper.ListBoxSetFocus(this.layerListBox, true);
            }
            else
            {
                this.MoveFocus(new global::System.Windows.Input.TraversalRequest(global::System.Windows.Input.FocusNavigationDirection.Next));
            }
        }
        private void this_Closed(object sender, global::System.EventArgs e)
        {
            // A null or false DialogResult discards the session. okButton_Click has already
            // committed before it sets true, so this check keeps the session from being closed a
            // second time.
            if (!this.DialogResult.GetValueOrDefault())
            {
                this.EndLayerEdit(false);
            }
        }
        private void listBox_SelectionChanged(object sender, global::System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Each collector gathers one property across all selected layers. Below, a control
            // shows SingularValue when IsSingular holds and is cleared otherwise; keys, names and
            // the check boxes use Value directly.
            global::CyteNo.TrendX.Framework.UniformValue<uint> keys = new global::CyteNo.TrendX.Framework.UniformValue<uint>();
            global::CyteNo.TrendX.Framework.UniformString names = new global::CyteNo.TrendX.Framework.UniformString();
            global::CyteNo.TrendX.Framework.UniformValue<LayerPurpose> purposes = new global::CyteNo.TrendX.Framework.UniformValue<LayerPurpose>();
            global::CyteNo.TrendX.Framework.UniformValue<bool> visibles = new global::CyteNo.TrendX.Framework.UniformValue<bool>();
            global::CyteNo.TrendX.Framework.UniformValue<bool> snappables = new global::CyteNo.TrendX.Framework.UniformValue<bool>();
            global::CyteNo.TrendX.Framework.UniformValue<bool> searchables = new global::CyteNo.TrendX.Framework.UniformValue<bool>();
            global::CyteNo.TrendX.Framework.UniformValue<uint> colors = new global::CyteNo.TrendX.Framework.UniformValue<uint>();
            global::CyteNo.TrendX.Framework.UniformValue<uint> penThicknesses = new global::CyteNo.TrendX.Framework.UniformValue<uint>();
            global::CyteNo.TrendX.Framework.UniformValue<uint> penDashStyles = new global::CyteNo.TrendX.Framework.UniformValue<uint>();
            global::CyteNo.TrendX.Framework.UniformValue<uint> penColors = new global::CyteNo.TrendX.Framework.UniformValue<uint>();
            foreach (object item in this.layerListBox.SelectedItems)
            {
                LayerListBox.ItemView layer = (LayerListBox.ItemView)item;
                keys.Add(layer.Key);
                names.Add(layer.Name);
                purposes.Add(layer.Purpose);
                visibles.Add(layer.IsVisible);
                snappables.Add(layer.IsSnappable);
                searchables.Add(layer.IsSearchable);
                colors.Add(layer.Color);
                penThicknesses.Add(layer.RegularPenThickness);
                penDashStyles.Add(layer.RegularPenDashStyle);
                penColors.Add(layer.RegularPenColor);
            }
            try
            {
                this.isUpdating = true;
                // Keys are shown one-based, so key 4 appears as 5; applyKeyButton_Click subtracts
                // the 1 again.
                this.keyTextBox.Length = keys.Value + 1u;
                this.nameTextBox.Text = names.Value;
                // Each radio button's Tag holds a LayerPurpose. The button matching a shared
                // purpose is checked, and all are unchecked when the selection mixes purposes.
                foreach (global::System.Windows.Controls.RadioButton item in this.purposePanel.Children)
                {
                    if (purposes.IsSingular)
                    {
                        LayerPurpose purpose = (LayerPurpose)item.Tag;
                        item.IsChecked = new bool?(purposes.SingularValue == purpose);
                    }
                    else
                    {
                        item.IsChecked = new bool?(false);
                    }
                }
                this.visibleCheckBox.IsChecked = new bool?(false); this.visibleCheckBox.IsChecked = visibles.Value;
                this.snappableCheckBox.IsChecked = new bool?(false); this.snappableCheckBox.IsChecked = snappables.Value;
                this.searchableCheckBox.IsChecked = new bool?(false); this.searchableCheckBox.IsChecked = searchables.Value;
                if (colors.IsSingular)
                {
                    // Layer colors are stored as ARGB uint values and converted to a Color for the
                    // combo box.
                    this.colorComboBox.SelectedColor = global::CyteNo.TrendX.Framework.ColorType.FromArgb(colors.SingularValue);
                }
                else
                {
                    // Mixed colors clear InternalSelectedColor, and
                    // colorComboBox_SelectedColorChanged ignores a null color, so nothing is
                    // written back.
                    this.colorComboBox.InternalSelectedColor = default(global::System.Nullable<global::System.Windows.Media.Color>);
                }
                if (penThicknesses.IsSingular)
                {
                    this.penThicknessComboBox.SelectedValue = new uint?(penThicknesses.SingularValue);
                }
                else
                {
                    this.penThicknessComboBox.SelectedValue = default(global::System.Nullable<uint>);
                }
                if (penDashStyles.IsSingular)
                {
                    this.penDashStyleComboBox.SelectedValue = new uint?(penDashStyles.SingularValue);
                }
                else
                {
                    this.penDashStyleComboBox.SelectedValue = default(global::System.Nullable<uint>);
                }
                if (penColors.IsSingular)
                {
                    this.penColorComboBox.SelectedValue = new uint?(penColors.SingularValue);
                }
                else
                {
                    this.penColorComboBox.SelectedValue = default(global::System.Nullable<uint>);
                }
            }
            finally
            {
                this.isUpdating = false;
            }
        }
        private void addButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            // The name is set only after AddLayer, because it is formatted from the assigned key
            // plus one. The new layer is then selected alone and scrolled into view.
            LayerItem item = new LayerItem();
            LayerListBox.ItemView layer = this.AddLayer(new global::System.Nullable<uint>(), item);
            item.Name = string.Format("", (object)(layer.Key + 1));
            this.layerListBox.SelectedValue = new uint?(layer.Key); this.layerListBox.ScrollIntoView((object)layer);
        }
        private void deleteButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            int selectedIndex;
            // The current index is saved before removal so that a nearby item can be reselected
            // afterwards.
            selectedIndex = this.layerListBox.SelectedIndex;
            global::System.Collections.Generic.IEnumerable<LayerListBox.ItemView> layers = global::System.Linq.Enumerable.Cast<LayerListBox.ItemView>(this.layerListBox.SelectedItems);
            // ToArray fixes the keys before anything is removed. The lazy Select over
            // SelectedItems would otherwise change as layers leave the list box, and it is read
            // twice, by Any and by RemoveLayers.
            uint[] keys = global::System.Linq.Enumerable.ToArray(global::System.Linq.Enumerable.Select(layers
            , layer => layer.Key));
            // If even one selected key is in use, nothing is deleted: a message is shown and focus
            // returns to the list.
            if (global::System.Linq.Enumerable.Any(keys
            , key
            => this.layerListBox.IsLayerUsed(key)))
            {
                global::CyteNo.TrendX.ApplicationFramework.TrendXApplication.MessageBox(this
                , ""
                , global::System.Windows.MessageBoxButton.OK
                , global::System.Windows.MessageBoxImage.Hand);
                global::CyteNo.TrendX.Controls.ControlHelper.ListBoxSetFocus(this.layerListBox, true);
                return;
            }
            this.RemoveLayers(keys);
            // The old index is clamped to the new last item. For example, index 3 with three items
            // left becomes 2. An empty list gives -1, and so does no prior selection, and then no
            // selection is made.
            if (selectedIndex >= this.layerListBox.Items.Count)
            {
                selectedIndex = this.layerListBox.Items.Count - 1;
            }
            if (selectedIndex >= 0)
            {
                this.layerListBox.SelectedIndex = selectedIndex;
            }
        }
        /// <summary>
        /// Renumbers the selected layers as a block so that the lowest key lands on the typed
        /// one-based key and the gaps between keys are kept.
        /// </summary>
        private void applyKeyButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            global::System.Collections.Generic.Dictionary<uint, LayerListBox.ItemView> newItems;
            int difference;
            newItems = new global::System.Collections.Generic.Dictionary<uint, LayerListBox.ItemView>();
            foreach (LayerListBox.ItemView newItem in this.layerListBox.SelectedItems)
            {
                newItems.Add(newItem.Key, newItem);
            }
            uint min;
            global::CyteNo.TrendX.Framework.UniformValue<uint> selectedKeys;
            bool isUsed;
            min = uint.MaxValue;
            selectedKeys = new global::CyteNo.TrendX.Framework.UniformValue<uint>();
            isUsed = false;
            // The loop stops at the first layer that is in use, and then nothing is renumbered.
            // min tracks the lowest selected key.
            foreach (global::System.Collections.Generic.KeyValuePair<uint, LayerListBox.ItemView> item in newItems)
            {
                uint key = item.Key;
                isUsed = this.layerListBox.IsLayerUsed(key);
                if (isUsed)
                {
                    break;
                }
                selectedKeys.Add(key);
                if (key < min)
                {
                    min = key;
                }
            }
            if (isUsed)
            {
                global::CyteNo.TrendX.ApplicationFramework.TrendXApplication.MessageBox(this
                , ""
                , global::System.Windows.MessageBoxButton.OK
                , global::System.Windows.MessageBoxImage.Hand);
                global::CyteNo.TrendX.Controls.ControlHelper.ListBoxSetFocus(this.layerListBox, true);
                return;
            }
            if (selectedKeys.IsNone)
            {
                return;
            }
            // A null Length means there is no usable target key, and nothing happens.
            if (!this.keyTextBox.Length.HasValue)
            {
                return;
            }
            // The text is checked with the box's own ValidationRule in the current culture. On
            // failure the error content is shown and the text is selected for retyping.
            global::System.Windows.Controls.ValidationResult result = this.keyTextBox.ValidationRule.Validate(this.keyTextBox.Text, global::System.Globalization.CultureInfo.CurrentCulture);
            if (!result.IsValid)
            {
                global::CyteNo.TrendX.ApplicationFramework.TrendXApplication.MessageBox(this
                , "" + result.ErrorContent.ToString()
                , global::System.Windows.MessageBoxButton.OK
                , global::System.Windows.MessageBoxImage.Hand);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
                return;
            }
            // Example: selected keys 2, 3 and 5 with 10 typed give a target of 9 and a difference
            // of 7, so the keys become 9, 10 and 12. The difference is zero when the block is
            // already in place.
            difference = (int)this.keyTextBox.Length.Value - 1 - (int)min;
            if (difference == 0)
            {
                return;
            }
            int conflictCount;
            string duplicateKeyString;
            conflictCount = 0;
            duplicateKeyString = null;
            foreach (global::System.Collections.Generic.KeyValuePair<uint, LayerListBox.ItemView> item in newItems)
            {
                // The sum is taken in long so that a negative difference works; for example, key 5
                // with a difference of -3 becomes 2.
                uint key = (uint)((long)item.Key + difference);
                // A shifted key conflicts only when another layer outside the selection holds it.
                // A key that belongs to the selection is vacated by the move and is not a
                // conflict.
                if (newItems.ContainsKey(key) || !this.LayerMap.ContainsKey(key))
                {
                    continue;
                }
                conflictCount++;
                // A comma goes before every entry after the first. After ten one-based keys, the
                // eleventh comma is followed by a suffix and the listing stops.
                if (conflictCount != 1)
                {
                    duplicateKeyString += ',';
                }
                if (conflictCount > 10)
                {
                    duplicateKeyString += "";
                    break;
                }
                duplicateKeyString += (key + 1u).ToString();
            }
            if (conflictCount != 0)
            {
                global::CyteNo.TrendX.ApplicationFramework.TrendXApplication.MessageBox(this
                , "" + duplicateKeyString
                , global::System.Windows.MessageBoxButton.OK
                , global::System.Windows.MessageBoxImage.Hand);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
                return;
            }
            // All selected layers are removed before any is re-added, so a layer can move onto a
            // key vacated by another one. For example, moving 2 and 3 by +1 puts layer 2 on key 3.
            this.RemoveLayers(newItems.Keys);
            LayerListBox.ItemView selectedLayer = null;
            foreach (global::System.Collections.Generic.KeyValuePair<uint, LayerListBox.ItemView> item in newItems)
            {
                uint key = (uint)((long)item.Key + difference);
                // The same LayerItem is re-added under its new key and added to the selection. The
                // layer that had the lowest key is scrolled into view.
                LayerListBox.ItemView newItem = this.AddLayer(new uint?(key), item.Value.Item);
                this.layerListBox.SelectedItems.Add(newItem);
                if (item.Key != min)
                {
                    continue;
                }
                selectedLayer = newItem;
            }
            if (selectedLayer != null)
            {
                this.layerListBox.ScrollIntoView(selectedLayer);
            }
        }
        /// <summary>
        /// While the key box has focus, Enter triggers Apply instead of OK; leaving the box
        /// restores OK as the default button.
        /// </summary>
        private void keyTextBox_GotKeyboardFocus(object sender, global::System.Windows.RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault = true;
            this.okButton.IsDefault = false;
        }
        private void keyTextBox_LostKeyboardFocus(object sender, global::System.Windows.RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault = false;
            this.okButton.IsDefault = true;
        }
        private void nameTextBox_TextChanged(object sender, global::System.Windows.Controls.TextChangedEventArgs e)
        {
            if (this.isUpdating)
            {
                return;
            }
            string value = this.nameTextBox.Text;
            // Empty text is stored as a null name on every selected layer.
            if (global::System.String.IsNullOrEmpty(value))
            {
                value = null;
            }
            foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
            {
                layer.Name = value;
            }
        }
        private void purposeRadioButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            if (!this.isUpdating)
            {
                // The clicked button's Tag supplies the purpose for all selected layers.
                global::System.Windows.Controls.RadioButton button = (global::System.Windows.Controls.RadioButton)sender; LayerPurpose purpose = (LayerPurpose)button.Tag;
                foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
                {
                    layer.Purpose = purpose;
                }
            }
        }
        /// <summary>
        /// One handler serves three check boxes, and the sender's identity picks the property.
        /// </summary>
        private void styleCheckBox_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            if (this.isUpdating)
            {
                return;
            }
            global::System.Windows.Controls.CheckBox checkBox = (global::System.Windows.Controls.CheckBox)sender;
            global::System.Nullable<bool> value = checkBox.IsChecked;
            // An indeterminate check box writes nothing, so a mixed state stays mixed.
            if (!value.HasValue)
            {
                return;
            }
            foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
            {
                if (global::System.Object.ReferenceEquals(checkBox, this.visibleCheckBox))
                {
                    layer.IsVisible = value.Value;
                    continue;
                }
                if (global::System.Object.ReferenceEquals(checkBox, this.snappableCheckBox))
                {
                    layer.IsSnappable = value.Value;
                    continue;
                }
                if (global::System.Object.ReferenceEquals(checkBox, this.searchableCheckBox))
                {
                    layer.IsSearchable = value.Value;
                }
            }
        }
        private void colorComboBox_SelectedColorChanged(object sender, global::CyteNo.TrendX.Controls.ColorChangedEventArgs args)
        {
            if (this.isUpdating)
            {
                return;
            }
            // A null internal color means the colors are mixed, so nothing is written. Otherwise
            // the selected color is converted to ARGB once and applied to all selected layers.
            global::System.Nullable<global::System.Windows.Media.Color> color = this.colorComboBox.InternalSelectedColor;
            if (!color.HasValue)
            {
                return;
            }
            uint argb = global::CyteNo.TrendX.Framework.ColorType.ToArgb(this.colorComboBox.SelectedColor);
            foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
            {
                layer.Color = argb;
            }
        }
        /// <summary>
        /// One handler serves the three pen combo boxes, and the sender picks the property. A null
        /// selection, as set for mixed values, writes nothing.
        /// </summary>
        private void pen_SelectionChanged(object sender, global::System.Windows.Controls.SelectionChangedEventArgs args)
        {
            if (this.isUpdating)
            {
                return;
            }
            if (global::System.Object.ReferenceEquals(sender, this.penThicknessComboBox))
            {
                global::System.Nullable<uint> thickness = this.penThicknessComboBox.SelectedValue;
                if (!thickness.HasValue)
                {
                    return;
                }
                uint key = thickness.Value;
                foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
                {
                    layer.RegularPenThickness = key;
                }
            }
            else if (global::System.Object.ReferenceEquals(sender, this.penDashStyleComboBox))
            {
                global::System.Nullable<uint> dash = this.penDashStyleComboBox.SelectedValue;
                if (!dash.HasValue)
                {
                    return;
                }
                uint key = dash.Value;
                foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
                {
                    layer.RegularPenDashStyle = key;
                }
            }
            else if (global::System.Object.ReferenceEquals(sender, this.penColorComboBox))
            {
                global::System.Nullable<uint> color = this.penColorComboBox.SelectedValue;
                if (!color.HasValue)
                {
                    return;
                }
                uint key = color.Value;
                foreach (LayerListBox.ItemView layer in this.layerListBox.SelectedItems)
                {
                    layer.RegularPenColor = key;
                }
            }
        }
        private void okButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            // If validation fails, the dialog and its edit session both stay open.
            if (!global::CyteNo.TrendX.Controls.ValidationCheckHelper.Validate(this, true))
            {
                return;
            }
            // The session is committed before the selection is stored and the commands and UI
            // contents are refreshed. Setting DialogResult to true afterwards closes the window,
            // and this_Closed then skips the discard.
            this.EndLayerEdit(true);
            this.SelectedValue = this.layerListBox.SelectedValue;
            foreach (CommandManager command in this.model.CommandManagers)
            {
                command.RefreshCommand();
            }
            global::CyteNo.TrendX.Controls.UIContentsManager.UpdateElementsFromContents(ViewControl.UIContents);
            this.DialogResult = new global::System.Nullable<bool>(true);
        }
    }
}
