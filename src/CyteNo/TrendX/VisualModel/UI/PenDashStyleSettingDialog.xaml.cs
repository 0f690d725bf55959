/*
 * Edits the model's map of pen dash styles, where each entry has a numeric key, a color and a dash
 * pattern, as one undoable edit session. Each map entry is wrapped in an ItemView for the list
 * box, and the dialog's Add and Remove change the map and that view list together so the two stay
 * aligned. The session opens when the window loads. OK commits it, and any other close discards
 * it. While the selection fills the editors, isFilling makes the change handlers ignore the
 * resulting events, so the selected items are not overwritten.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.ApplicationFramework;
using NullableLength = System.Nullable<double>;
using NullableValue = System.Nullable<uint>;

namespace CyteNo.TrendX.VisualModel.UI {

	public sealed partial class PenDashStyleSettingDialog : Window {

		private readonly Model model;

		/// <summary>
		/// Holds one view per map entry; it is built in the constructor from the entries present at
		/// that moment.
		/// </summary>
		private readonly ItemViewCollection itemCollection; // ListBox.ItemsSource

		/// <summary>
		/// Holds the key selected when the dialog opens, and on OK is replaced by the list box's
		/// selected value for the caller to read.
		/// </summary>
		private NullableValue selectedValue;

		private bool isFilling;

		/// <summary>
		/// Built on the first IsInUse call and then reused for the rest of the dialog's life,
		/// because the scan over layers and elements is costly.
		/// </summary>
		private HashSet<uint> keySet; // 使用中のキーのキャッシュ

		public PenDashStyleSettingDialog (Model model) {
			InitializeComponent();
			this.model = model;
			// This must come after the model is assigned, because the collection's constructor
			// reads PenDashStyleMap through the model.
			this.itemCollection = new ItemViewCollection(this);
		}

		internal PenDashStyleMap PenDashStyleMap {
			get { return this.model.PenDashStyleMap; }
		}

		private IEnumerable<ItemView> SelectedItems {
			get { return this.listBox.SelectedItems.Cast<ItemView>(); }
		}

		public NullableValue SelectedValue {
			get { return this.selectedValue; }
			set { this.selectedValue = value; }
		}

		/// <summary>
		/// コマンドの登録を開始する。
		/// </summary>
		private void BeginUpdate () {
			((ObservableCollection<PenDashStyleItem>)this.PenDashStyleMap).BeginUpdate();
			this.model.BeginUpdate();
			this.model.BeginEdit("PenDashStyleSetting");
		}

		/// <summary>
		/// コマンドの登録を終了する。
		/// </summary>
		/// <param name="register">登録するか否か。</param>
		private void EndUpdate (bool register) {
			// 先に編集状態を抜ける。
			if (!register) {
				this.model.DiscardEdit();
			}
			this.model.EndEdit();
			// Closes the sessions in the reverse order that BeginUpdate opened them.
			this.model.EndUpdate(register);
			((ObservableCollection<PenDashStyleItem>)this.PenDashStyleMap).EndUpdate(register);
		}

		/// <summary>
		/// A given key places the entry at that exact key, which key reassignment uses. A null key
		/// lets the map pick one. Either way the new view is appended to the list.
		/// </summary>
		private ItemView Add (NullableValue key, PenDashStyleItem value) {
			uint hash_key;
			if (key.HasValue) { // 復元時にあり
				hash_key = key.Value;
				((ObservableDictionary<uint, PenDashStyleItem>)this.PenDashStyleMap).Add(hash_key, value);
			}
			else {
				hash_key = ((UndoableObjectMap<PenDashStyleItem>)this.PenDashStyleMap).Add(value);
			}
			return this.itemCollection.Add(hash_key, value);
		}

		private void Remove (IEnumerable<uint> keys) {
			foreach (var key in keys) {
				this.itemCollection.Remove(key);
				((ObservableDictionary<uint, PenDashStyleItem>)this.PenDashStyleMap).Remove(key);
			}
		}

		/// <summary>
		/// Collects every key in use: the layers' regular styles, keys gathered by a pen operation
		/// that receives the set, and the styles of every material found in the main, part and
		/// symbol element blocks.
		/// </summary>
		internal bool IsInUse (uint key) {
			if (this.keySet == null) {
				this.keySet = new HashSet<uint>();

				// レイヤーに登録されているキー
				var layer_keys = this.model.LayerMap.Select((lay) => lay.Value.RegularPenDashStyle);
				this.keySet.UnionWith(layer_keys);

				// 部材に登録されているキー
				var mats = new List<Material>();
				var op_2d = new GetPensElementOperation(null, this.keySet, null, false);
				var op_mat2d = new GetMaterial2DElementOperation(mats, false);
				var op_mat3d = new GetMaterial3DElementOperation(mats, false);
				// Uses the default filter with the HasLocalPosition flag cleared.
				var filter = ElementIteratorFilter.DefaultIgnoreNothing & ~(ElementIteratorFilter.HasLocalPosition);
				this.model.ElementBlocks.Main.Operate(op_2d, filter);
				this.model.ElementBlocks.Part.Operate(op_2d, filter);
				this.model.ElementBlocks.Symbol.Operate(op_2d, filter);
				this.model.ElementBlocks.Main.Operate(op_mat2d, filter);
				this.model.ElementBlocks.Part.Operate(op_mat2d, filter);
				this.model.ElementBlocks.Symbol.Operate(op_mat2d, filter);
				this.model.ElementBlocks.Main.Operate(op_mat3d, filter);
				this.model.ElementBlocks.Part.Operate(op_mat3d, filter);
				this.model.ElementBlocks.Symbol.Operate(op_mat3d, filter);
				var keys_mat = mats.SelectMany((mat) => { return mat.GetPenDashStyles(); });
				this.keySet.UnionWith(keys_mat);
			}
			return this.keySet.Contains(key);
		}

		private void this_Loaded (object sender, RoutedEventArgs e) {

			// View対象を登録
			this.BeginUpdate();
			this.listBox.ItemsSource = this.itemCollection;

			var value = this.SelectedValue;
			// With no requested value, the first item is selected if there is one. A requested
			// value is applied only when it is below the item count.
			if (!value.HasValue) {
				if (this.listBox.Items.Count != 0) {
					this.listBox.SelectedIndex = 0;
				}
			}
			else if (this.SelectedValue.Value < this.listBox.Items.Count) {
				this.listBox.SelectedValue = this.SelectedValue.Value;
				this.listBox.ScrollIntoView(this.listBox.SelectedItem);
			}

			if (this.listBox.HasItems) {
				ControlHelper.ListBoxSetFocus(this.listBox, true);
			}
			else {
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void this_Closed (object sender, EventArgs e) {
			// Any close that is not the OK path discards the edit session.
			if (this.DialogResult != true) {
				this.EndUpdate(false);
			}
		}

		private void listBox_SelectionChanged (object sender, SelectionChangedEventArgs e) {
			// Each UniformValue records whether all selected items share a value for key, color or
			// pattern.
			var masterColor = new UniformValue<uint>();
			var masterColor32 = new UniformValue<uint>();
			var masterStyle = new UniformValue<double[]>();
			var isUnordered = false;

			foreach (ItemView item in this.SelectedItems) {
				masterColor.Add(item.Key);
				masterColor32.Add(item.Color);
				masterStyle.Add(item.DashStyle);
				// Keys below PenDashStyles.Count are predefined styles; if any is selected,
				// deletion, key change and style editing are disabled.
				if (item.Key < PenDashStyles.Count) {
					isUnordered = true;
				}
			}
			try {
				this.isFilling = true;
				this.deleteButton.IsEnabled = this.keyLabel.IsEnabled = this.rightPanel.IsEnabled = this.dashStyleLabel.IsEnabled = this.dashStyleTextBox.IsEnabled = !isUnordered;
				// Keys are shown one-based, so stored key 4 appears as 5. applyKeyButton_Click
				// subtracts the 1 back.
				this.keyTextBox.Length = masterColor.Value + 1u;
				if (masterColor32.IsSingular) {
					this.colorComboBox.SelectedColor = ColorType.FromArgb(masterColor32.SingularValue);
				}
				else {
					// Mixed colors clear the combo box instead of showing one item's color.
					this.colorComboBox.InternalSelectedColor = null;
				}
				if (masterStyle.IsSingular) {
					if (masterStyle.Value != null) {
						this.dashStyleTextBox.Text = DoubleCollectionType.ToString(masterStyle.Value);
					}
					else {
						// An empty box means the single selected style has no dash pattern. A null
						// Text marks mixed patterns.
						this.dashStyleTextBox.Text = string.Empty;
					}
				}
				else {
					this.dashStyleTextBox.Text = null;
				}
			}
			finally {
				this.isFilling = false;
			}
		}

		private void addButton_Click (object sender, RoutedEventArgs e) {
			var style = new PenDashStyleItem();
			var key = this.Add(null, style);
			// A key within the predefined range gets that predefined pattern; a key beyond it
			// starts as Solid.
			if (PenDashStyles.Count <= key.Key) {
				style.DashStyle = PenDashStyles.Solid;
			}
			else {
				style.DashStyle = PenDashStyles.GetValue(key.Key);
			}
			this.listBox.SelectedValue = key.Key;
			this.listBox.ScrollIntoView(key);
		}

		private void deleteButton_Click (object sender, RoutedEventArgs e) {
			var selected_removed_index = this.listBox.SelectedIndex;
			var keys = this.SelectedItems.Select((item) => item.Key).ToArray();
			// Deletion is all-or-nothing: if any selected key is in use, nothing is removed.
			if (keys.Any((key) => { return this.IsInUse(key); })) {
				const string message = "It cannot be deleted since it is in use.";
				TrendXApplication.MessageBox(this, message, MessageBoxButton.OK, MessageBoxImage.Hand);
				ControlHelper.ListBoxSetFocus(this.listBox, true);
				return;
			}
			this.Remove(keys);

			// The same index is reselected after removal, clamped to the last item. For example,
			// deleting index 4 of 5 items leaves 4 items, so index 3 is selected. An empty list
			// selects nothing.
			if (this.listBox.Items.Count <= selected_removed_index) { // 削除項目が末尾だったら
				selected_removed_index = this.listBox.Items.Count - 1;
			}
			if (selected_removed_index < 0) {
				return;
			}
			this.listBox.SelectedIndex = selected_removed_index;
		}

		private void applyKeyButton_Click (object sender, RoutedEventArgs e) {
			var newMap = new Dictionary<uint, PenDashStyleItem>();
			foreach (ItemView item in this.SelectedItems) {
				newMap.Add(item.Key, item.Item);
			}

			var minKey = uint.MaxValue;
			var keys = new UniformValue<uint>();
			var hasNonUniforms = false;
			foreach (KeyValuePair<uint, PenDashStyleItem> pair in newMap) {
				var newKey = pair.Key;
				// One in-use key blocks the whole change; the loop stops at the first one found.
				hasNonUniforms = this.IsInUse(newKey);
				if (hasNonUniforms) {
					break;
				}
				keys.Add(newKey);
				if (newKey < minKey) {
					minKey = newKey;
				}
			}
			if (hasNonUniforms) {
				const string message = "It cannot be changed since it is used by the subsections.";
				TrendXApplication.MessageBox(this, message, MessageBoxButton.OK, MessageBoxImage.Hand);
				ControlHelper.ListBoxSetFocus(this.listBox, true);
				return;
			}
			if (keys.IsNone) { return; }

			// length == null は設定なしを意味する。
			NullableLength length = this.keyTextBox.Length;
			if (!length.HasValue) { return; }

			var result = this.keyTextBox.ValidationRule.Validate(this.keyTextBox.Text, CultureInfo.CurrentCulture);
			if (!result.IsValid) {
				const string message = "The key is invalid. ";
				TrendXApplication.MessageBox(this, message + result.ErrorContent.ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
				this.keyTextBox.Focus();
				this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
				return;
			}

			// The selection is shifted as a block, so spacing is kept. For example, keys 10 and 12
			// with 21 entered give offset 21-1-10 = 10, which yields keys 20 and 22.
			var offset = (int)length.Value - 1 - (int)minKey;
			if (offset == 0) { return; }

			// キーの一斉置換を確認する。
			string duplicateKeyMessage = null;
			int n = 0;
			foreach (KeyValuePair<uint, PenDashStyleItem> pair in newMap) {
				var key = (uint)(pair.Key + offset);
				// A target that is itself a selected key does not count as a clash, because those
				// keys are vacated before re-adding.
				if (newMap.ContainsKey(key)) { continue; }
				if (!((ObservableDictionary<uint, PenDashStyleItem>)this.PenDashStyleMap).ContainsKey(key)) { continue; }
				++n;
				if (n != 1) {
					duplicateKeyMessage += ',';
				}
				// The message lists at most ten clashing keys, one-based, followed by ",..." if
				// there are more.
				if (10 < n) {
					duplicateKeyMessage += "...";
					break;
				}
				duplicateKeyMessage += (key + 1u).ToString();
			}
			if (n != 0) {
				const string message = "There were following items remained that did not receive any key.";
				TrendXApplication.MessageBox(this, message + duplicateKeyMessage, MessageBoxButton.OK, MessageBoxImage.Hand);
				this.keyTextBox.Focus();
				this.keyTextBox.Select(0, this.keyTextBox.Text.Length);
				return;
			}

			// 既存のキーを上書きしないよう、事前に除去する。
			this.Remove(newMap.Keys);

			ItemView representativeItem = null;
			foreach (KeyValuePair<uint, PenDashStyleItem> pair in newMap) {
				var key = (uint)(pair.Key + offset);
				// Each moved item is reselected so the selection follows it; the item that came
				// from minKey is the one scrolled into view.
				var v = this.Add(key, pair.Value);
				this.listBox.SelectedItems.Add(v);
				if (pair.Key == minKey) {
					representativeItem = v;
				}
			}
			this.listBox.ScrollIntoView(representativeItem);
		}

		private void keyTextBox_GotKeyboardFocus (object sender, RoutedEventArgs e) {
			// While the key box has focus, Enter applies the key instead of confirming the dialog.
			this.applyKeyButton.IsDefault = true;
			this.okButton.IsDefault = false;
		}

		private void keyTextBox_LostKeyboardFocus (object sender, RoutedEventArgs e) {
			this.applyKeyButton.IsDefault = false;
			this.okButton.IsDefault = true;
		}

		private void colorComboBox_SelectedColorChanged (object sender, ColorChangedEventArgs args) {
			if (this.isFilling) { return; }

			// A null internal color means mixed or no choice, so the selected items keep their own
			// colors.
			if ((!this.colorComboBox.InternalSelectedColor.HasValue)) {
				return;
			}

			var uint_color = ColorType.ToArgb(this.colorComboBox.SelectedColor);
			foreach (ItemView item in this.SelectedItems) {
				item.Color = uint_color;
			}
		}

		private void dashStyleTextBox_TextChanged (object sender, TextChangedEventArgs e) {
			if (this.isFilling) { return; }

			var text = this.dashStyleTextBox.Text;
			// The binding's rules are run by hand, so that invalid text leaves the selected items
			// unchanged.
			var bindingExpression = BindingOperations.GetBinding(this.dashStyleTextBox, TextBox.TextProperty);
			if (bindingExpression != null) {
				foreach (var rule in bindingExpression.ValidationRules) {
					var result = rule.Validate(text, CultureInfo.CurrentCulture);
					if (!result.IsValid) {
						return;
					}
				}
			}

			double[] tempStyle = null;
			if (!string.IsNullOrEmpty(text)) {
				if (!DoubleCollectionType.TryParse(text, ref tempStyle)) {
					return;
				}
				// A single zero is treated the same as empty text: no dash pattern, stored as
				// null.
				if (tempStyle.Length == 1) {
					if (tempStyle[0] == 0d) {
						tempStyle = null;
					}
				}
			}

			foreach (ItemView item in this.SelectedItems) {
				item.DashStyle = tempStyle;
			}
		}

		private void okButton_Click (object sender, RoutedEventArgs e) {
			// Nothing is committed while any field in the window fails validation.
			if (!ValidationCheckHelper.Validate(this, true)) {
				return;
			}
			this.SelectedValue = this.listBox.SelectedValue;
			this.EndUpdate(true);
			UIContentsManager.UpdateElementsFromContents(ViewControl.UIContents);

			// Setting DialogResult closes a dialog shown with ShowDialog. this_Closed then sees
			// true and skips the discard.
			this.DialogResult = true;
		}

		/// <summary>
		/// A list row bound to one map entry. Its setters write through to the entry and raise
		/// change notifications so the bound row redraws.
		/// </summary>
		private sealed class ItemView : INotifyPropertyChanged {
			private readonly PenDashStyleSettingDialog dialog;
			private readonly uint key;
			private readonly PenDashStyleItem item;
			private bool? isInUse;

			public ItemView (PenDashStyleSettingDialog dialog, uint key, PenDashStyleItem item) {
				this.dialog = dialog;
				this.key = key;
				this.item = item;
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public uint Key {
				get { return this.key; }
			}

			public PenDashStyleItem Item {
				get { return this.item; }
			}

			public uint Color {
				get { return this.Item.Color; }

				set {
					this.Item.Color = value;
					this.RaisePropertyChanged("Color");
				}
			}

			public double[] DashStyle {
				get { return this.Item.DashStyle; }

				set {
					this.Item.DashStyle = value;
					this.RaisePropertyChanged("DashStyle");
					// DeviceDashStyle is read from the same item, so it is notified along with
					// DashStyle.
					this.RaisePropertyChanged("DeviceDashStyle");
				}
			}

			public double[] DeviceDashStyle {
				get { return this.Item.DeviceDashStyle; }
			}

			/// <summary>
			/// Asks the dialog once per view and caches the answer in isInUse.
			/// </summary>
			public bool IsInUse {
				get {
					if (isInUse == null) {
						this.isInUse = this.dialog.IsInUse(this.Key);
					}
					return (bool)this.isInUse;
				}
			}

			private void RaisePropertyChanged (string name) {
				// With no subscribers, no event arguments are created.
				if (this.PropertyChanged == null) {
					return;
				}

				var arg = new PropertyChangedEventArgs(name);
				this.PropertyChanged(this, arg);
			}
		}

		private sealed class ItemViewCollection : System.Collections.ObjectModel.ObservableCollection<ItemView> {
			private readonly PenDashStyleSettingDialog dialog;

			public ItemViewCollection (PenDashStyleSettingDialog dialog) {
				this.dialog = dialog;
				// Views follow the map's enumeration order.
				foreach (KeyValuePair<uint, PenDashStyleItem> pair in (ObservableDictionary<uint, PenDashStyleItem>)dialog.PenDashStyleMap) {
					this.Add(pair.Key, pair.Value);
				}
			}

			public ItemView Add (uint key, PenDashStyleItem item) {
				var view = new ItemView(this.dialog, key, item);
				this.Add(view);
				return view;
			}

			/// <summary>
			/// Removes only the first view with the key, and does nothing when no view has it.
			/// </summary>
			public void Remove (uint key) {
				for (var i = 0; i < this.Count; ++i) {
					var view = this[i];
					if ((view.Key != key)) {
						continue;
					}
					this.RemoveAt(i);
					return;
				}
			}
		}
	}
}
