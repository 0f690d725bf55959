/*
 * A WPF grid control that lists a model's layers in a sorted combo box, filtered by the purpose
 * chosen with radio buttons and by an optional caller predicate. UpdateContents wraps each layer
 * map entry in an ItemView and skips the rebuild when the model is the same and every view
 * compares equal. Preview mouse handlers on the combo box catch clicks on an item's style parts;
 * on release they toggle that flag on both the view and the model's layer inside an edit, then
 * regulate the model and refresh its commands. Purpose changes reapply the view filter and raise
 * PurposeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.UI
{
	public partial class LayerComboBox : System.Windows.Controls.Grid
	{
		/// <summary>
		/// Read only in the constructor, so setting it false removes the combo box context menu
		/// from controls created afterwards, not from existing ones.
		/// </summary>
		public static bool EnablesSettingMenu = true;

		/// <summary>
		/// Hash and equality cover the key and every displayed property, which lets UpdateContents
		/// tell whether the layer map changed. Setters write through to the wrapped LayerItem,
		/// which is the Clone() result stored in ItemsSource, not the map's own item.
		/// </summary>
		private sealed class ItemView
		{
			private readonly uint key;
			private readonly LayerItem layerItem;

			public ItemView(uint key, LayerItem layerItem)
			{
				this.key = key;
				this.layerItem = layerItem;
			}

			public uint Key { get { return key; } }
			public LayerItem LayerItem { get { return layerItem; } }

			public LayerPurpose Purpose { get { return LayerItem.Purpose; } set { LayerItem.Purpose = value; } }
			public bool IsVisible { get { return LayerItem.IsVisible; } set { LayerItem.IsVisible = value; } }
			public bool IsSnappable { get { return LayerItem.IsSnappable; } set { LayerItem.IsSnappable = value; } }
			public bool IsSearchable { get { return LayerItem.IsSearchable; } set { LayerItem.IsSearchable = value; } }
			public uint Color { get { return LayerItem.Color; } }
			public string Name { get { return LayerItem.Name; } }

			public override int GetHashCode()
			{
				// XOR of the same fields Equals compares, so views that are equal always get equal
				// hashes.
				return Key.GetHashCode() ^
					Purpose.GetHashCode() ^
					IsVisible.GetHashCode() ^
					IsSnappable.GetHashCode() ^
					IsSearchable.GetHashCode() ^
					Color.GetHashCode() ^
					Name.GetHashCode();
			}

			/// <summary>
			/// Typed overload only; obj must not be null, and object.Equals is not overridden.
			/// </summary>
			public bool Equals(ItemView obj)
			{
				if (Key != obj.Key) return false;
				if (Purpose != obj.Purpose) return false;
				if (IsVisible != obj.IsVisible) return false;
				if (IsSnappable != obj.IsSnappable) return false;
				if (IsSearchable != obj.IsSearchable) return false;
				if (Color != obj.Color) return false;
				if (Name != obj.Name) return false;
				return true;
			}
		}

		/// <summary>
		/// Used by SequenceEqual in UpdateContents so that comparison goes through ItemView's
		/// field-by-field Equals instead of reference equality.
		/// </summary>
		private sealed class EqualityCompararer : IEqualityComparer<ItemView>
		{
			public int GetHashCode(ItemView obj)
			{
				return obj.GetHashCode();
			}

			public bool Equals(ItemView x, ItemView y)
			{
				return x.Equals(y);
			}
		}

		private Model model = null;

		private bool layerSetIsEnabled = true;
		private bool usesRegularPenIsEnabled = true;
		private bool styleSettingIsEnabled = true;

		private Predicate<LayerItem> filter;

		public LayerComboBox()
		{
			InitializeComponent();

			if (!LayerComboBox.EnablesSettingMenu)
				this.comboBox.ContextMenu = null;

			// Items are sorted ascending by the same property the combo box uses as its selected
			// value.
			SortDescription sortDescription = new SortDescription(this.comboBox.SelectedValuePath, ListSortDirection.Ascending);
			this.comboBox.Items.SortDescriptions.Add(sortDescription);

			this.Loaded += this_Loaded;
		}

		protected Model Model
		{
			get { return this.model; }
			private set { this.model = value; }
		}

		public bool LayerSetIsEnabled
		{
			get { return layerSetIsEnabled; }
			set { layerSetIsEnabled = value; }
		}

		public bool UsesRegularPenIsEnabled
		{
			get { return usesRegularPenIsEnabled; }
			set { usesRegularPenIsEnabled = value; }
		}

		public bool StyleSettingIsEnabled
		{
			get { return styleSettingIsEnabled; }
			set { styleSettingIsEnabled = value; }
		}

		[Obsolete("UsesRegularPenIsEnabled"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShowsUsesRegularPen
		{
			get { return UsesRegularPenIsEnabled; }
			set { UsesRegularPenIsEnabled = value; }
		}

		[Obsolete("StyleSettingIsEnabled"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShowsItemSetting
		{
			get { return StyleSettingIsEnabled; }
			set { StyleSettingIsEnabled = value; }
		}

		private bool enablesGetFromElementButton = false;
		private bool visibilityOfGetFromElementButton = false;

		/// <summary>
		/// The button is shown only when it is both available and requested visible; either flag
		/// false collapses it.
		/// </summary>
		private void adjustGetFromElementButtonVisibility()
		{
			this.getFromElementButton.Visibility =
				this.enablesGetFromElementButton && this.visibilityOfGetFromElementButton ?
				Visibility.Visible : Visibility.Collapsed;
		}

		public bool GetFromElementButtonIsAvailable
		{
			get { return this.enablesGetFromElementButton; }
			set
			{
				this.enablesGetFromElementButton = value;
				adjustGetFromElementButtonVisibility();
			}
		}

		public bool GetFromElementButtonIsVisible
		{
			get { return this.visibilityOfGetFromElementButton; }
			set
			{
				this.visibilityOfGetFromElementButton = value;
				adjustGetFromElementButtonVisibility();
			}
		}

		protected ToolTip ToolTip
		{
			get { return (ToolTip)this.comboBox.ToolTip; }
			set { this.comboBox.ToolTip = value; }
		}

		protected ToolTip GetFromElementToolTip
		{
			get { return (ToolTip)this.getFromElementButton.ToolTip; }
			set { this.getFromElementButton.ToolTip = value; }
		}

		public Predicate<LayerItem> Filter
		{
			get { return filter; }
			set { filter = value; }
		}

		public LayerPurpose? Purpose
		{
			// Returns the Tag of the first checked radio button, or null when none is checked.
			get
			{
				foreach (RadioButton radioButton in this.purposeRadioButtons.Items)
					if (radioButton.IsChecked == true)
						return (LayerPurpose)radioButton.Tag;
				return null;
			}
			set
			{
				// An unchanged value does nothing, so no refilter and no PurposeChanged event. A
				// null value leaves every radio button unchecked.
				if (Purpose != value)
				{
					foreach (RadioButton radioButton in this.purposeRadioButtons.Items)
					{
						radioButton.IsChecked = false;
						if (value.HasValue && (LayerPurpose)radioButton.Tag == value.Value)
							radioButton.IsChecked = true;
					}
					onLayerPurposeChanged();
				}
			}
		}

		public uint? SelectedValue
		{
			// Setting the current value does nothing, and any exception thrown by SetValue is
			// ignored.
			get { return (uint?)this.comboBox.GetValue(ComboBox.SelectedValueProperty); }
			set
			{
				if (SelectedValue != value)
					try { this.comboBox.SetValue(ComboBox.SelectedValueProperty, value); }
					catch { }
			}
		}

		public event EventHandler<LayerPurposeChangedEventArgs> PurposeChanged;

		public event SelectionChangedEventHandler SelectionChanged;

		public event RoutedEventHandler GetFromElementButtonClick;

		private bool FilterImplementation(object obj)
		{
			ItemView comboBoxItem = (ItemView)obj;
			LayerPurpose comboBoxItemPurpose = comboBoxItem.Purpose;
			LayerPurpose? purpose = Purpose;
			// When no purpose is checked, GetValueOrDefault returns the default purpose, but the
			// HasValue test still rejects the item, so the list shows nothing.
			if (comboBoxItemPurpose != purpose.GetValueOrDefault() || !purpose.HasValue)
				return false;
			if (Filter != null)
				if (!Filter(comboBoxItem.LayerItem))
					return false;
			return true;
		}

		/// <summary>
		/// Does nothing unless UsesRegularPenIsEnabled. UpdateContents clears this binding, so
		/// callers must set it up again after each update.
		/// </summary>
		protected void SetupUsesRegularPen(object source, string name)
		{
			if (!UsesRegularPenIsEnabled)
			{
				return;
			}

			this.layerUsesRegularPenToggleButton.Visibility = Visibility.Visible;
			Binding binding = new Binding(name);
			binding.Source = source;
			this.layerUsesRegularPenToggleButton.SetBinding(ToggleButton.IsCheckedProperty, binding);
		}

		private void onLayerPurposeChanged()
		{
			// Assigning a new Filter makes the item view evaluate every item again against the
			// current purpose.
			this.comboBox.Items.Filter = new Predicate<object>(FilterImplementation);

			if (this.PurposeChanged != null)
			{
				LayerPurposeChangedEventArgs args = new LayerPurposeChangedEventArgs(Purpose);
				PurposeChanged(this, args);
			}
		}

		public void UpdateContents(Model model)
		{
			bool needsToUpdate = true;

			// For the same model, views over the map's current items are compared in order with
			// the stored views; if every pair is equal, ItemsSource is kept.
			if (model == this.Model)
			{
				var previousItems = (ItemView[])(this.comboBox.ItemsSource);
				LayerMap map = model.LayerMap;
				var items = map.Select(pair => new ItemView(pair.Key, pair.Value));
				if (items.SequenceEqual(previousItems, new EqualityCompararer()))
					needsToUpdate = false;
			}
			else
				this.Model = model;

			if (needsToUpdate)
			{
				// The stored views wrap Clone() results of the map's items rather than the items
				// themselves.
				this.comboBox.ItemsSource =
					model.LayerMap
					.Select(pair => new ItemView(pair.Key, pair.Value.Clone())).ToArray();
			}

			// The filter is reapplied even when the items were not rebuilt, and the pen binding is
			// cleared on every update.
			this.comboBox.Items
				.Filter = new Predicate<object>(FilterImplementation);
			BindingOperations.ClearBinding(
				this.layerUsesRegularPenToggleButton, ToggleButton.IsCheckedProperty);
		}

		protected override void OnAccessKey(AccessKeyEventArgs e)
		{
			base.OnAccessKey(e);

			// After the base handling, focus moves to the first focusable element inside this
			// control.
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
		}

		void this_Loaded(object sender, RoutedEventArgs e)
		{
			// Mouse handlers are attached on Loaded rather than in the constructor.
			this.comboBox.PreviewMouseLeftButtonDown += comboBox_PreviewMouseLeftButtonDown;
			this.comboBox.PreviewMouseLeftButtonUp += comboBox_PreviewMouseLeftButtonUp;
		}

		private void purposeRadioButton_Click(object sender, RoutedEventArgs e)
		{
			onLayerPurposeChanged();
		}

		private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}

		/// <summary>
		/// A press on a style part is marked handled, unless that part is checked while the
		/// drop-down is open; presses elsewhere pass through.
		/// </summary>
		private void comboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!StyleSettingIsEnabled)
				return;

			Point point = e.GetPosition(this.comboBox);
			ItemView comboBoxItem;
			string part;
			bool isChecked;
			if (!LayerBoxItem.HitTestStyle(this.comboBox, point, out comboBoxItem, out part, out isChecked))
				return;

			if (isChecked && this.comboBox.IsDropDownOpen)
				return;

			e.Handled = true;
		}

		private void comboBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (StyleSettingIsEnabled)
			{
				Point point = e.GetPosition(this.comboBox);
				ItemView comboBoxItem;
				string part;
				bool isChecked;
				if (LayerBoxItem.HitTestStyle(this.comboBox, point, out comboBoxItem, out part, out isChecked))
				{
					// The edit runs inside BeginDrawElements/EndDrawElements. A hit on any part
					// other than the three buttons discards the edit, and EndEdit is still called
					// afterwards.
					LayerMap map = this.Model.LayerMap;
					LayerItem layer = map[comboBoxItem.Key];
					this.Model.BeginDrawElements(true);
					this.Model.BeginEdit(strings.EditLayerSetting);
					bool needsRegulation = false;

					switch (part)
					{
						case ExtendedItemStyler.SnappableButton:
							{
								// The new value comes from the view's current state and is written
								// to both the model's layer and the view, keeping the two in step.
								comboBoxItem.IsSnappable = layer.IsSnappable = !comboBoxItem.IsSnappable;
								needsRegulation = true;
								break;
							}
						case ExtendedItemStyler.SearchableButton:
							{
								comboBoxItem.IsSearchable = layer.IsSearchable = !comboBoxItem.IsSearchable;
								needsRegulation = true;
								break;
							}
						case ExtendedItemStyler.VisibleButton:
							{
								comboBoxItem.IsVisible = layer.IsVisible = !comboBoxItem.IsVisible;
								needsRegulation = true;
								break;
							}
						default:
							{
								this.Model.DiscardEdit();
								break;
							}
					}

					// RegulateModel runs before the edit closes, and only after one of the three
					// flags has been toggled.
					if (needsRegulation)
					{
						map.RegulateModel();
					}

					this.Model.EndEdit();
					this.Model.EndDrawElements();

					// Only after a toggle: the release is marked handled, the item's image is
					// updated, and every command manager of the model refreshes its commands.
					if (needsRegulation)
					{
						e.Handled = true;
						LayerBoxItem.UpdateImage(this.comboBox, comboBoxItem, part, isChecked);

						foreach (var man in this.Model.CommandManagers)
						{
							man.RefreshCommand();
						}
					}
				}
			}
		}

		private void getFromElementButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.GetFromElementButtonClick != null)
				this.GetFromElementButtonClick(this, e);
		}

		private void layerSettingMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Opens a modal dialog on the model, with the current selection preselected and the
			// window holding this control as owner; focus is released once it closes.
			LayerSettingDialog layerSettingDialog = new LayerSettingDialog(this.Model);
			layerSettingDialog.SelectedValue = this.SelectedValue;
			layerSettingDialog.Owner = CyteNo.TrendX.Framework.WindowUtility.GetWindowFromVisual(this);
			layerSettingDialog.ShowDialog();
			CyteNo.TrendX.Controls.SideRibbon.LoseFocus(this);
		}
	}
}
