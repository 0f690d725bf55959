/*
 * A WPF list box lists the layers of a Model, one ItemView per layer, each forwarding its
 * properties to a LayerItem. Setup must run before Add or Remove, because it sets the Model and
 * builds the backing collection from the model's layer map. Clicks on an item's check box and the
 * Space key set IsChecked on that item or on the whole selection, then raise Checked. Whether a
 * layer is in use is worked out once per list box, by scanning the model's main element block, and
 * each ItemView then keeps its own answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CyteNo.TrendX.Collections.Extended;

namespace CyteNo.TrendX.VisualModel.UI {
    public partial class LayerListBox {
        /// <summary>
        /// Stored through the dependency property system, so it can be bound or styled; when false,
        /// check-box clicks are ignored and fall through to normal selection.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(Boolean), typeof(LayerListBox));

        ObservedCollection _ItemsSource;
        /// <summary>
        /// Layer keys used by any uniform element, built on the first IsLayerUsed call and then
        /// reused; it is never cleared here, so later model edits are not reflected.
        /// </summary>
        HashSet<uint> _HashSet;
        Model _Model;

        public LayerListBox() {
            InitializeComponent();

            // Sorts ascending on the property named by SelectedValuePath, which only has its XAML
            // value after InitializeComponent, so this must follow it.
            var sortDescription = new SortDescription(SelectedValuePath, ListSortDirection.Ascending);
            Items.SortDescriptions.Add(sortDescription);
        }

        public Boolean IsCheckable {
            get {
                return (Boolean)GetValue(IsCheckableProperty);
            }

            set {
                SetValue(IsCheckableProperty, value);
            }
        }

        internal Model Model {
            get {
                return _Model;
            }

            set {
                _Model = value;
            }
        }

        /// <summary>
        /// Hides the base property with a uint? cast, so the base value must be null or a uint;
        /// anything else throws InvalidCastException.
        /// </summary>
        public uint? SelectedValue {
            get {
                return (uint?)base.SelectedValue;
            }

            set {
                base.SelectedValue = value;
            }
        }

        // event
        public event RoutedEventHandler Checked;

        // method
        public void Setup(Model model) {
            Model = model;
            // Model is assigned first because the collection's constructor reads Model.LayerMap.
            this._ItemsSource = new ObservedCollection(this);
            ItemsSource = _ItemsSource;
        }

        public ItemView Add(uint key, LayerItem item) {
            // Duplicate keys are not rejected; a second Add with the same key gives a second row.
            return _ItemsSource.Add(key, item);
        }

        public void Remove(uint key) {
            _ItemsSource.Remove(key);
        }

        internal Boolean IsLayerUsed(uint key) {
            if(_HashSet == null) {
                _HashSet = new HashSet<uint>();

                // Only elements with uniform data are visited, and of those only ones whose
                // uniform flags include Layer count. For example, elements on layers 3 and 5 give
                // the set {3, 5}, and IsLayerUsed(4) returns false.
                var it = new ElementIterator(Model.ElementBlocks.Main) {
                    Filter = ElementIteratorFilter.HasUniformData
                };

                while(it.SeekNext()) {
                    var element = it.Element;
                    var uniform = element as IUniformElement;

                    if(uniform != null) {
                        if(uniform.Uniform.HasFlag(ElementUniform.Layer)) {
                            _HashSet.Add(element.Header.Layer);
                        }
                    }
                }
            }

            return _HashSet.Contains(key);
        }

        void _OnChecked() {
            if(Checked != null) {
                // Invoked as a plain CLR event; the RoutedEventArgs has no routed event set, and
                // nothing routes through the element tree.
                Checked(this, new RoutedEventArgs());
            }
        }

        ItemView _HitTestCheckBox(MouseButtonEventArgs e) {
            // Returns null when checking is off or the point misses every check box, and callers
            // treat null as a normal click.
            if(!IsCheckable) {
                return null;
            }

            var position = e.GetPosition(this);

            return LayerBoxItem.HitTestCheckBox<ItemView>(this, position);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnPreviewMouseLeftButtonDown(e);

            var item = _HitTestCheckBox(e);

            if(item == null) {
                return;
            }

            // Marking the press handled keeps it from reaching the item's own left-button
            // handling, so a check-box click does not change the selection.
            e.Handled = true;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnPreviewMouseLeftButtonUp(e);

            var item = _HitTestCheckBox(e);

            if(item == null) {
                return;
            }

            var value = false;

            var nv = item.IsChecked;

            // The new state is true only when the old one was false: true goes to false, false to
            // true, and null (indeterminate) to false.
            if(!nv.GetValueOrDefault()) {
                value = nv.HasValue;
            }

            // Clicking the box of a selected item applies the new state to the whole selection;
            // clicking an unselected item changes only that item.
            if(SelectedItems.Contains(item)) {
                foreach(ItemView iv in SelectedItems) {
                    iv.IsChecked = value;
                }
            }
            else {
                item.IsChecked = value;
            }

            e.Handled = true;

            _OnChecked();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            base.OnPreviewKeyDown(e);

            var key = e.Key;

            if(key != Key.Space) {
                return;
            }

            // SelectedIndex and Items both follow the sorted view, so the index picks out the same
            // item the user sees.
            int index = SelectedIndex;

            if(index == -1) {
                return;
            }

            var item = (ItemView)Items[index];
            var nv = item.IsChecked;
            // Same mapping as the mouse path: only false becomes true, true and null become false.
            // The state of the item at SelectedIndex decides the value for every selected item.
            var value = !nv.GetValueOrDefault() && nv.HasValue;

            foreach(ItemView iv in SelectedItems) {
                iv.IsChecked = value;
            }

            e.Handled = true;

            _OnChecked();
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e) {
            base.OnPreviewKeyUp(e);

            var key = e.Key;

            switch(key) {
                // Space is marked handled on key up as well as key down, so neither half of the
                // key press reaches other handlers; all other keys pass through.
                case Key.Space: {
                        break;
                    }

                default: {
                        return;
                    }
            }

            e.Handled = true;
        }

        // utility
        internal sealed class ObservedCollection : System.Collections.ObjectModel.ObservableCollection<ItemView> {
            private readonly LayerListBox _owner;

            public ObservedCollection(LayerListBox owner) {
                _owner = owner;

                // The cast requires LayerMap to be an ObservableDictionary<uint, LayerItem> and
                // throws InvalidCastException otherwise. Items keep the dictionary's enumeration
                // order, and the list box's sort description orders what is shown.
                foreach(var kvp in (ObservableDictionary<uint, LayerItem>)owner.Model.LayerMap) {
                    Add(kvp.Key, kvp.Value);
                }
            }

            public ItemView Add(uint key, LayerItem item) {
                var view = new ItemView(_owner, key, item);

                Add(view);

                return view;
            }

            public void Remove(uint key) {
                // Removes only the first view with a matching key, in the collection's unsorted
                // order; a missing key leaves the collection unchanged.
                for(var i = 0;i < Count;i++) {
                    var view = this[i];

                    if(view.Key == key) {
                        RemoveAt(i);

                        break;
                    }
                }
            }
        }

        public sealed class ItemView : INotifyPropertyChanged {
            private readonly LayerListBox listBox;
            private readonly uint key;
            private readonly LayerItem item;
            /// <summary>
            /// Null means not yet computed; the first read of IsInUse fills it and it is not
            /// refreshed afterwards.
            /// </summary>
            private Boolean? _IsInUse;
            /// <summary>
            /// Kept only in this view, not in the LayerItem, so check state is lost when the view
            /// is removed or rebuilt by Setup.
            /// </summary>
            private Boolean? _IsChecked;

            public ItemView(LayerListBox listBox, uint key, LayerItem item) {
                this.listBox = listBox;
                this.key = key;
                this.item = item;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public uint Key {
                get {
                    return key;
                }
            }

            public LayerItem Item {
                get {
                    return item;
                }
            }

            public LayerPurpose Purpose {
                get {
                    return Item.Purpose;
                }

                set {
                    Item.Purpose = value;
                    RaisePropertyChanged("Purpose");
                }
            }

            public Boolean IsVisible {
                get {
                    return Item.IsVisible;
                }

                set {
                    Item.IsVisible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }

            public Boolean IsSnappable {
                get {
                    return Item.IsSnappable;
                }

                set {
                    Item.IsSnappable = value;
                    RaisePropertyChanged("IsSnappable");
                }
            }

            public Boolean IsSearchable {
                get {
                    return Item.IsSearchable;
                }

                set {
                    Item.IsSearchable = value;
                    RaisePropertyChanged("IsSearchable");
                }
            }

            public uint Color {
                get {
                    return Item.Color;
                }

                set {
                    Item.Color = value;
                    RaisePropertyChanged("Color");
                }
            }

            public uint RegularPenThickness {
                get {
                    return Item.RegularPenThickness;
                }

                set {
                    Item.RegularPenThickness = value;
                    RaisePropertyChanged("RegularPenThickness");
                }
            }

            public uint RegularPenDashStyle {
                get {
                    return Item.RegularPenDashStyle;
                }

                set {
                    Item.RegularPenDashStyle = value;
                    RaisePropertyChanged("RegularPenDashStyle");
                }
            }

            public uint RegularPenColor {
                get {
                    return Item.RegularPenColor;
                }

                set {
                    Item.RegularPenColor = value;
                    RaisePropertyChanged("RegularPenColor");
                }
            }

            public String Name {
                get {
                    return Item.Name;
                }

                set {
                    Item.Name = value;
                    RaisePropertyChanged("Name");
                }
            }

            public Boolean IsInUse {
                get {
                    if(_IsInUse != null) {
                        return _IsInUse.Value;
                    }

                    // Stores the answer before reading it, so later reads skip the list box call,
                    // even though IsLayerUsed already caches its set.
                    return (_IsInUse = listBox.IsLayerUsed(Key)).Value;
                }
            }

            public Boolean? IsChecked {
                get {
                    return _IsChecked;
                }

                set {
                    _IsChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }

            // utility
            private void RaisePropertyChanged(string name) {
                if(PropertyChanged == null) {
                    return;
                }

                var e = new PropertyChangedEventArgs(name);

                PropertyChanged(this, e);
            }
        }
    }
}
