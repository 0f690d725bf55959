/*
 * Shows a model's figure items in a list box, with one root entry (no key and no item) added ahead
 * of them, and keeps only the root and the items of one section when a section is given. SetModel
 * must be called first: it stores the model and section, then builds the ItemViewList that reads
 * the model's FigureMap and becomes the items source. Each ItemView exposes its item's properties
 * for binding and falls back to root defaults when it has no item. In-use state comes from one
 * scan of the model's element tree, kept by the list box and asked for lazily by each view.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    internal partial class SectionAssociationListBox : ListBox
    {
        /// <summary>
        /// Holds the root entry plus one view per FigureMap pair; created by SetModel and used by
        /// Add and Remove.
        /// </summary>
        private ItemViewList itemList;
        
        /// <summary>
        /// Keys of figure elements found with children; null until IsInUseItem first runs, then
        /// built once and kept for the life of the control.
        /// </summary>
        private HashSet<uint> IsInUse;

        /// <summary>
        /// Answer given for the root entry (null key): true once the scan meets any element that is
        /// not an IFigureElement.
        /// </summary>
        private bool isNull = false;


        private Model model;

        private Section section;

        public SectionAssociationListBox()
        {
            this.InitializeComponent();

            // SelectedValuePath is read after InitializeComponent has loaded the markup, so the
            // sort uses the path in effect at that point.
            SortDescription sd = new SortDescription(
                this.SelectedValuePath,
                ListSortDirection.Ascending);

            this.Items.SortDescriptions.Add(sd);
        }

        internal Model Model
        {
            get
            {
                return this.model;
            }

            set
            {
                this.model = value;
            }
        }


        private Section PivotSection
        {
            get
            {
                return this.section;
            }

            set
            {
                this.section = value;
            }
        }


        public uint? ItemValue
        {
            get
            {
                return (uint?)this.SelectedValue;
            }

            set
            {
                // A null value selects the first displayed entry rather than clearing the
                // selection.
                if (value.HasValue == false)
                {
                    this.SelectedIndex = 0;
                    return;
                }
                this.SelectedValue = value;
            }
        }


        /// <summary>
        /// Passes the root entry always, and an item only when its SectionKey equals the pivot
        /// section's Key; with a pivot key of 3, an item with SectionKey 5 is hidden.
        /// </summary>
        private bool OnFilter(object obj)
        {
            ItemView itemView = (ItemView)obj;
            if (itemView.Item == null)
            {
                return true;
            }
            return (itemView.Item.SectionKey == this.PivotSection.Key);
        }

        /// <summary>
        /// Model and PivotSection are assigned before the list is built because the ItemViewList
        /// constructor reads Model.FigureMap and the filter reads PivotSection.
        /// </summary>
        public void SetModel(Model model, Section section)
        {
            this.Model = model;
            this.PivotSection = section;
            this.itemList = new ItemViewList(this);
            this.ItemsSource = this.itemList;

            // With no section the filter is left unset and every entry is shown.
            if (this.PivotSection != null)
            {
                this.Items.Filter = new Predicate<object>(this.OnFilter);
            }
        }

        /// <summary>
        /// Adds a view to the list built by SetModel and returns it.
        /// </summary>
        public ItemView Add(uint key, FigureItem item)
        {
            return this.itemList.Add(key, item);
        }

        /// <summary>
        /// Removes the first view whose key matches.
        /// </summary>
        public void Remove(uint key)
        {
            this.itemList.Remove(key);
        }

        /// <summary>
        /// A null key asks about the root and returns isNull; any other key is true when that key
        /// was seen on a figure element with children.
        /// </summary>
        internal bool IsInUseItem(uint? key)
        {
            // The scan runs only on the first call, walking Model.ElementBlocks.Main with an
            // IFigureElement filter.
            if (this.IsInUse == null)
            {
                this.IsInUse = new HashSet<uint>();

                var iter = new ElementIterator(this.Model.ElementBlocks.Main);
                iter.Filter = ElementIteratorFilter.IFigureElement;

                while (iter.SeekNext())
                {
                    var fElem = iter.Element as IFigureElement;
                    if (fElem != null)
                    {
                        // A figure element with children is recorded, then the iterator jumps to
                        // its last descendant so the next SeekNext continues after that subtree
                        // and nested elements are not visited.
                        if (iter.HasChildren)
                        {
                            this.IsInUse.Add(fElem.Key);
                            iter.SeekLastDescendant();
                        }
                    }
                    else
                    {
                        this.isNull = true;
                    }
                }
            }

            if (key.HasValue == false)
            {
                return this.isNull;
            }

            return this.IsInUse.Contains(key.Value);
        }

        /// <summary>
        /// Bindable wrapper around one FigureItem, or around nothing for the root entry; each
        /// setter forwards to the item or the model and then raises PropertyChanged for its own
        /// property name.
        /// </summary>
        internal sealed class ItemView : INotifyPropertyChanged
        {
            private readonly SectionAssociationListBox listBox;

            private readonly uint? key;

            private readonly FigureItem item;

            /// <summary>
            /// Null means not yet asked; the first IsInUse read fills it from the list box and
            /// later reads reuse it.
            /// </summary>
            private bool? isInUse;
            
            public ItemView(SectionAssociationListBox listBox, uint? key, FigureItem item)
            {
                this.listBox = listBox;
                this.key = key;
                this.item = item;
            }

            public static ItemView CreateRoot(SectionAssociationListBox listBox)
            {
                return new ItemView(listBox, null, null);
            }

            public event PropertyChangedEventHandler PropertyChanged;


            public uint? Key
            {
                get
                {
                    return this.key;
                }
            }

            public FigureItem Item
            {
                get
                {
                    return this.item;
                }
            }

            /// <summary>
            /// For the root the flag lives on the model's FigureMap as RootIsVisible, not on an
            /// item.
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    if (this.Item == null)
                    {
                        return this.listBox.Model.FigureMap.RootIsVisible;
                    }
                    return this.Item.IsVisible;
                }

                set
                {
                    if (this.Item != null)
                    {
                        this.Item.IsVisible = value;
                    }
                    else
                    {
                        this.listBox.Model.FigureMap.RootIsVisible = value;
                    }
                    this.RaisePropertyChanged("IsVisible");
                }
            }

            public FigureCoordinateSystemType CoordinateSystemType
            {
                get
                {
                    // The root reports Absolute and zero origin, angle and scaling, as the getters
                    // below show.
                    if (this.Item == null)
                    {
                        return FigureCoordinateSystemType.Absolute;
                    }
                    else
                    {
                        return this.Item.CoordinateSystemType;
                    }
                }
                set
                {
                    this.Item.CoordinateSystemType = value;
                    this.RaisePropertyChanged("CoordinateSystemType");
                }
            }

            public double OriginX
            {
                get
                {
                    if (this.Item == null)
                    {
                        return 0.0;
                    }
                    return this.Item.CoordinateSystem.Origin.X;
                }

                set
                {
                    // Reads the coordinate system, changes one part and assigns the whole value
                    // back through the item's setter rather than changing it in place.
                    var cs = this.Item.CoordinateSystem;
                    cs.Origin.X = value;
                    this.Item.CoordinateSystem = cs;
                    this.RaisePropertyChanged("OriginX");
                }
            }

            public double OriginY
            {
                get
                {
                    if (this.Item == null)
                    {
                        return 0.0;
                    }
                    return this.Item.CoordinateSystem.Origin.Y;
                }

                set
                {
                    var cs = this.Item.CoordinateSystem;
                    cs.Origin.Y = value;
                    this.Item.CoordinateSystem = cs;
                    this.RaisePropertyChanged("OriginY");
                }
            }

            public double Angle
            {
                get
                {
                    if (this.Item == null)
                    {
                        return 0.0;
                    }
                    return this.Item.CoordinateSystem.Angle;
                }

                set
                {
                    var cs = this.Item.CoordinateSystem;
                    cs.Angle = value;
                    this.Item.CoordinateSystem = cs;
                    this.RaisePropertyChanged("Angle");
                }
            }

            public double ScalingX
            {
                get
                {
                    if (this.Item == null)
                    {
                        return 0.0;
                    }
                    return this.Item.CoordinateSystem.Scaling.X;
                }

                set
                {
                    var cs = this.Item.CoordinateSystem;
                    cs.Scaling.X = value;
                    this.Item.CoordinateSystem = cs;
                    this.RaisePropertyChanged("ScalingX");
                }
            }

            public double ScalingY
            {
                get
                {
                    if (this.Item == null)
                    {
                        return 0.0;
                    }
                    return this.Item.CoordinateSystem.Scaling.Y;
                }

                set
                {
                    var cs = this.Item.CoordinateSystem;
                    cs.Scaling.Y = value;
                    this.Item.CoordinateSystem = cs;
                    this.RaisePropertyChanged("ScalingY");
                }
            }

            public string Name
            {
                get
                {
                    if (this.Item == null)
                    {
                        // The root shows FigureItem.RootName.
                        return FigureItem.RootName;
                    }
                    return this.Item.Name;
                }

                set
                {
                    this.Item.Name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
            
            /// <summary>
            /// Read-only; the value is computed once per view and is not refreshed afterwards.
            /// </summary>
            public bool IsInUse
            {
                get
                {
                    if (this.isInUse == null)
                    {
                        this.isInUse = this.listBox.IsInUseItem(this.key);                     
                    }

                    return this.isInUse.Value;
                }
            }

            private void RaisePropertyChanged(string name)
            {
                // The handler is copied to a local so the null check and the call see the same
                // delegate.
                PropertyChangedEventHandler evt = this.PropertyChanged;
                if (evt == null)
                {
                    return;
                }

                evt(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Observable collection, so entries added or removed here update the list box that uses it
        /// as its items source.
        /// </summary>
        internal sealed class ItemViewList : System.Collections.ObjectModel.ObservableCollection<ItemView>
        {
            private readonly SectionAssociationListBox listBox;

            public ItemViewList(SectionAssociationListBox listBox)
            {
                this.listBox = listBox;
                // The root view goes in first, followed by one view per FigureMap pair in the
                // map's enumeration order; the display order comes from the list box's sort.
                this.Add(ItemView.CreateRoot(listBox));
                
                foreach (var pair in listBox.Model.FigureMap)
                {
                    this.Add(pair.Key, pair.Value);
                }
            }

            public ItemView Add(uint key, FigureItem item)
            {
                var view = new ItemView(this.listBox, key, item);
                this.Add(view);
                return view;
            }

            public void Remove(uint key)
            {
                for (int i = 0; i < this.Count; ++i)
                {
                    var curKey = this[i].Key;
                    // The root entry has no key and is skipped, so it is never removed here.
                    if (!curKey.HasValue)
                    {
                        continue;
                    }

                    if (curKey.Value == key)
                    {
                        // Stops after the first match; a key not in the list leaves it unchanged.
                        this.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }
}
