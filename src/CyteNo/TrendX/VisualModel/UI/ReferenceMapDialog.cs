/*
 * Shows the entries of a uint-keyed ReferenceMap in a list so the user can delete them, edit them,
 * import them from a collection and, in selectable mode, pick one key to return. On Loaded,
 * BeginMapEdit opens an update on the map and an edit on the model. Every later delete, edit or
 * import changes the map directly. OK closes that session with EndMapEdit(true). Closing with a
 * DialogResult other than true closes it with EndMapEdit(false). ItemViewCollection wraps each map
 * entry in an ItemView for binding, and adding or removing through it changes the map too.
 * Subclasses supply the factories for collection items, the collection dialog and the property
 * dialog.
 */
namespace CyteNo.TrendX.VisualModel.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using CyteNo.TrendX.ApplicationFramework;
    using CyteNo.TrendX.Collections.Extended;
    using CyteNo.TrendX.Controls;
    using CyteNo.TrendX.Framework;

    public abstract partial class ReferenceMapDialog<T> :
        ReferenceMapDialog
        where T :
            ReferenceItem<T>, CyteNo.TrendX.Data.UndoManager.ISimpleUndoItem
    {
        /// <summary>
        /// Builds the item views from the map as it is now, so the map must already be filled when
        /// the dialog is constructed. The list itself is not bound until Loaded.
        /// </summary>
        internal ReferenceMapDialog(
            string typeName, ReferenceMap<T> map, Model model, bool isSelectable)
        {
            this.typeName = typeName;
            this.map = map;
            this.model = model;
            this.isSelectable = isSelectable;
            this.itemViews = new ItemViewCollection(this);

            this.Title = string.Format(UILogic.Default.Strings.Reference_Dialog_Title, typeName);

            this.descriptionLabel.Content = string.Format(
                UILogic.Default.Strings.Reference_ListBox_Description, typeName);

            this.Loaded += this.this_Loaded;
            this.Closed += this.this_Closed;

            this.referenceListBox.SelectionChanged += this.referenceListBox_SelectionChanged;
            this.referenceListBox.KeyDown += this.referenceListBox_KeyDown;
            this.referenceListBox.MouseDoubleClick +=
                this.referenceListBox_MouseDoubleClick;

            this.deleteButton.Click += this.deleteButton_Click;
            this.editButton.Click += this.editButton_Click;
            this.collectionButton.Click += this.collectionButton_Click;
            this.okButton.Click += this.okButton_Click;
        }

        internal ReferenceMap<T> Map
        {
            get { return this.map; }
        }

        internal Model Model
        {
            get { return this.model; }
        }

        #region IReferenceMapDialog メンバ

        /// <summary>
        /// Before the dialog is shown, the caller sets this to preselect an item. After OK it holds
        /// the selected key, or null when nothing was selected.
        /// </summary>
        public uint? SelectedKey
        {
            get
            {
                return this.selectedKey;
            }
            set
            {
                this.selectedKey = value;
            }
        }

        /// <summary>
        /// Both null and true show the collection panel, and only false collapses it. Because of
        /// the change check and the field's initial true, setting true first leaves the panel as it
        /// is.
        /// </summary>
        public bool? ShowCollectionButtonIsVisible
        {
            get
            {
                return this.showCollectionButtonIsVisible;
            }
            set
            {
                if (this.showCollectionButtonIsVisible != value)
                {
                    this.showCollectionButtonIsVisible = value;

                    if (this.showCollectionButtonIsVisible != false)
                    {
                        this.collectionPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.collectionPanel.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Becomes true as soon as the collection dialog is opened, whether or not that dialog is
        /// confirmed, and nothing here resets it.
        /// </summary>
        public bool ShowsCollection
        {
            get
            {
                return this.showsCollection;
            }
            private set
            {
                this.showsCollection = value;
            }
        }

        #endregion

        internal abstract ReferenceCollectionItem<T> CreateCollectionItemToSet(uint key);

        internal abstract ReferenceCollectionDialog<T> CreateCollectionDialog(
            ReferenceCollectionItem<T>[] items);

        internal abstract ReferencePropertyDialog CreatePropertyDialog(T item);

        /// <summary>
        /// Fills the key set from Map.GetKeys() on the first call and reuses it until
        /// ClearInUseCache. A key counts as in use when it is in that set.
        /// </summary>
        private bool IsKeyInUse(uint key)
        {
            if (this.keysInUse == null)
            {
                this.keysInUse = this.Map.GetKeys();
            }

            return this.keysInUse.Contains(key);
        }

        /// <summary>
        /// Every view caches its own IsInUse answer, and the dialog caches the key set. Both must
        /// be cleared after the map changes, or later reads would report the old state.
        /// </summary>
        private void ClearInUseCache()
        {
            foreach (ItemView view in this.itemViews)
            {
                view.ClearIsInUse();
            }

            this.keysInUse = null;
        }

        /// <summary>
        /// Delete needs at least one selected item, Edit exactly one. OK is enabled in
        /// non-selectable mode, for an empty list, or with exactly one selection. For example, a
        /// selectable dialog with 3 items and 2 of them selected gets OK disabled and a count
        /// message in the text box.
        /// </summary>
        private void UpdateControls()
        {
            int itemCount = this.referenceListBox.Items.Count;
            int selectedCount = this.referenceListBox.SelectedItems.Count;

            this.deleteButton.IsEnabled = selectedCount != 0;
            this.editButton.IsEnabled = selectedCount == 1;
            this.okButton.IsEnabled =
                !this.isSelectable || itemCount == 0 || selectedCount == 1;

            if (selectedCount == 0)
            {
                this.keyTextBox.Text = null;
            }
            else if (selectedCount == 1)
            {
                ItemView view = (ItemView)this.referenceListBox.SelectedItem;

                this.keyTextBox.Text = view.Name;
            }
            else
            {
                this.keyTextBox.Text = string.Format(
                    UILogic.Default.Strings.Reference_SelectedItems_Description, selectedCount,
                    this.typeName);
            }
        }

        /// <summary>
        /// Opens the map update first and the model update and edit after it. EndMapEdit closes
        /// them in the reverse order, so each call here must be matched by exactly one EndMapEdit.
        /// </summary>
        private void BeginMapEdit()
        {
            this.Map.BeginUpdate();

            this.Model.BeginUpdate();
            this.Model.BeginEdit(string.Format(UILogic.Default.Strings.Action_Title, this.typeName));
        }

        /// <summary>
        /// The model edit is discarded on cancel, and also in selectable mode when nothing was
        /// changed. Example: a selectable dialog confirmed with no changes gives discard = false ||
        /// (true &amp;&amp; true) = true. It still ends with EndUpdate(true) on both the model and
        /// the map.
        /// </summary>
        private void EndMapEdit(bool commit)
        {
            bool discard = !commit || (this.isSelectable && !this.isModified);

            if (discard)
            {
                this.Model.DiscardEdit();
            }

            this.Model.EndEdit();
            this.Model.EndUpdate(commit);
            this.Map.EndUpdate(commit);
        }

        /// <summary>
        /// The edit session starts here, so either OK or Closed has to end it. The binding work is
        /// queued at DataBind priority and runs after Loaded returns, under a wait cursor.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            SortDescription sort = new SortDescription(
                UILogic.Default.References.Reference_ListBox_NameColumn_Name,
                ListSortDirection.Ascending);

            this.referenceListBox.Items.SortDescriptions.Add(sort);

            this.BeginMapEdit();

            Dispatcher.CurrentDispatcher.BeginInvoke(
                new Action(
                    delegate()
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Stops SelectionChanged from calling UpdateControls once per change while
                        // the list binds and preselects. UpdateControls is called a single time at
                        // the end instead.
                        this.isLoading = true;

                        this.referenceListBox.ItemsSource = this.itemViews;

                        if (this.SelectedKey != null)
                        {
                            this.referenceListBox.SelectedValue = this.SelectedKey.Value;
                        }

                        // Covers two cases: no preset key, or a preset key that matched no item.
                        // In both, the first item in sorted order is selected.
                        if (this.referenceListBox.SelectedIndex == -1)
                        {
                            this.referenceListBox.SelectedIndex = 0;
                        }

                        this.UpdateControls();

                        this.isLoading = false;
                        Mouse.OverrideCursor = null;

                        // Scrolls the selected item into view and focuses the list.
                        ItemsControlUtility.DelayScrollIntoViewAndFocus(this.referenceListBox,
                            this.referenceListBox.SelectedItem);
                    }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Cancel and the close box take this path and roll back the edits. OK has already called
        /// EndMapEdit(true) before it sets DialogResult to true, so the session is never ended
        /// twice.
        /// </summary>
        private void this_Closed(object sender, EventArgs e)
        {
            if (this.DialogResult != true)
            {
                this.EndMapEdit(false);
            }
        }

        /// <summary>
        /// Keeps the buttons and text box in step with the selection. Updates are skipped while the
        /// list is loading.
        /// </summary>
        private void referenceListBox_SelectionChanged(
            object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.isLoading)
            {
                return;
            }

            this.UpdateControls();
        }

        /// <summary>
        /// The Delete key runs the same path as the Delete button and is marked handled.
        /// </summary>
        private void referenceListBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    this.deleteButton_Click(sender, e);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Works only in selectable mode with the left button. The hit test on the selected item's
        /// container makes sure the click landed on that item's visuals, so a double-click on empty
        /// list space does not confirm.
        /// </summary>
        private void referenceListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!this.isSelectable)
            {
                return;
            }

            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            System.Windows.Controls.ListBoxItem listBoxItem =
                this.referenceListBox.ItemContainerGenerator.ContainerFromIndex(
                this.referenceListBox.SelectedIndex) as System.Windows.Controls.ListBoxItem;

            if (listBoxItem == null)
            {
                return;
            }

            Point position = e.GetPosition(listBoxItem);
            HitTestResult result = VisualTreeHelper.HitTest(listBoxItem, position);

            if (result == null || result.VisualHit == null)
            {
                return;
            }

            this.okButton_Click(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// If any selected key is in use, nothing is removed and a message is shown instead.
        /// Otherwise the selection moves to the position of the first deleted item in display
        /// order, clamped to the last item. Example: with 4 items, deleting positions 2 and 3 gives
        /// index 2, which clamps to 1.
        /// </summary>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            ItemView[] views = this.referenceListBox.SelectedItems.Cast<ItemView>().ToArray();

            if (views.Any(view => this.IsKeyInUse(view.Key)))
            {
                CyteNo.TrendX.ApplicationFramework.TrendXApplication.MessageBox(this,
                            string.Format(UILogic.Default.Strings.Reference_InUse_Message, this.typeName),
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                ControlHelper.ListBoxSetFocus(this.referenceListBox, true);
            }
            else
            {
                // Refreshes the view so the index search below follows the current sorted display
                // order.
                this.referenceListBox.Items.Refresh();

                int selectedIndex = 0;

                for (int i = 0; i < this.referenceListBox.Items.Count; i++)
                {
                    ItemView view = (ItemView)this.referenceListBox.Items[i];

                    if (!views.Contains(view))
                    {
                        continue;
                    }

                    selectedIndex = i;
                    break;
                }

                // RemoveKey removes each item from both the list and the map.
                for (int index = 0; index < views.Length; index++)
                {
                    ItemView view = views[index];

                    this.itemViews.RemoveKey(view.Key);
                }

                if (selectedIndex >= this.itemViews.Count)
                {
                    selectedIndex = this.itemViews.Count - 1;
                }

                this.referenceListBox.SelectedIndex = selectedIndex;

                ItemsControlUtility.DelayScrollIntoViewAndFocus(this.referenceListBox,
                    this.referenceListBox.SelectedItem);

                // The map's keys have changed, so the cached in-use answers are no longer valid.
                this.ClearInUseCache();
                this.isModified = true;
            }
        }

        /// <summary>
        /// Opens the property dialog for the single selected item. ItemView raises no change
        /// notifications, so after OK the list is unbound and bound again to re-read Name and
        /// Thumbnail. The same view object is then selected again.
        /// </summary>
        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            ItemView view = (ItemView)this.referenceListBox.SelectedItem;
            ReferencePropertyDialog dialog = this.CreatePropertyDialog(view.Item);

            dialog.Owner = WindowUtility.GetWindowFromVisual(this);

            bool? result = dialog.ShowDialog();

            if (result != true)
            {
                return;
            }

            this.referenceListBox.ItemsSource = null;
            this.referenceListBox.ItemsSource = this.itemViews;

            this.referenceListBox.SelectedItem = view;
            ItemsControlUtility.DelayScrollIntoViewAndFocus(this.referenceListBox,
                this.referenceListBox.SelectedItem);

            this.isModified = true;
        }

        private ReferenceCollectionItem<T> ToCollectionItem(ItemView view)
        {
            return this.CreateCollectionItemToSet(view.Key);
        }

        /// <summary>
        /// Builds collection items from the selected keys through the subclass factory. For each
        /// item the confirmed dialog returns, a new map entry is added under a key from Map.Add.
        /// That item's element tree is copied under the new key's root, and the item is disposed
        /// afterwards.
        /// </summary>
        private void collectionButton_Click(object sender, RoutedEventArgs e)
        {
            ReferenceCollectionItem<T>[] items =
                this.referenceListBox.SelectedItems.Cast<ItemView>().Select(this.ToCollectionItem).ToArray();
            ReferenceCollectionDialog<T> dialog = this.CreateCollectionDialog(items);
            dialog.Owner = WindowUtility.GetWindowFromVisual(this);

            this.ShowsCollection = true;
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            ItemView lastView = null;
            foreach (ReferenceCollectionItem<T> item in dialog.Items.ToArray())
            {
                using (item)
                {
                    lastView = this.itemViews.AddItem((T)item.ReferenceItem);
                    this.CopyElements(item.ElementBlock, lastView.Key);
                }
            }

            // An empty result leaves the selection, the caches and isModified unchanged.
            if (lastView == null)
            {
                return;
            }

            this.referenceListBox.SelectedItem = lastView;
            ItemsControlUtility.DelayScrollIntoViewAndFocus(this.referenceListBox, lastView);

            this.ClearInUseCache();
            this.isModified = true;
        }

        // コレクションから読み込んだ要素（子孫の構造を含みます）の複製を、項目の要素の根の下に置きます。
        private void CopyElements(ElementBlock source, uint key)
        {
            // parents[d] holds the iterator of the element inserted last at depth d, and
            // parents[0] is the item's root. Each element of depth d goes under parents[d - 1], so
            // depths must start at 1 and rise by at most one per element. Example: depths 1, 2, 2,
            // 1 put two children under the first element, then put a sibling under the root.
            var parents = new List<ElementIterator> { this.Map.GetElementsRoot(key) };
            var iterator = new ElementIterator(source);
            while (iterator.SeekNext())
            {
                int depth = iterator.Depth;
                // Inserting through a clone leaves parents[depth - 1] in place for later siblings.
                // The clone is kept as the parent for the next deeper level.
                ElementIterator inserted = parents[depth - 1].Clone();
                inserted.Insert(iterator.Element.Clone(), ElementRelationship.Children);
                if (parents.Count <= depth)
                {
                    parents.Add(null);
                }

                parents[depth] = inserted;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // NOTE: PropertyDialog で Validation() しそこなう（フォーカスがないとまれに失敗する）
            // ので、ここで強制的に Validation() してやり、エラーがあれば中断する
            if (!ValidationCheckHelper.Validate(this, true))
            {
                return;
            }

            // The selection is recorded before EndMapEdit(true) commits, and setting DialogResult
            // then closes the window.
            if (this.referenceListBox.SelectedIndex == -1)
            {
                this.SelectedKey = null;
            }
            else
            {
                // The selected value is cast to uint, so the list's SelectedValue must be the
                // item's key.
                this.SelectedKey = (uint)this.referenceListBox.SelectedValue;
            }

            this.EndMapEdit(true);
            this.DialogResult = true;
        }

        /// <summary>
        /// Binding wrapper for one map entry. Each read of Thumbnail calls CreateThumbnail again,
        /// while IsInUse is computed once per view until ClearIsInUse.
        /// </summary>
        private sealed class ItemView
        {
            public ItemView(ReferenceMapDialog<T> dialog, uint key, T item)
            {
                this.dialog = dialog;
                this.key = key;
                this.item = item;
            }

            public uint Key
            {
                get
                {
                    return this.key;
                }
            }

            public T Item
            {
                get
                {
                    return this.item;
                }
            }

            public string Name
            {
                get
                {
                    return this.Item.Name;
                }
            }

            public BitmapSource Thumbnail
            {
                get
                {
                    return this.Item.CreateThumbnail();
                }
            }

            public bool IsInUse
            {
                get
                {
                    if (!this.isInUse.HasValue)
                    {
                        this.isInUse = this.dialog.IsKeyInUse(this.key);
                    }

                    return this.isInUse.Value;
                }
            }

            public void ClearIsInUse()
            {
                this.isInUse = null;
            }

            private readonly ReferenceMapDialog<T> dialog;
            private readonly uint key;
            private readonly T item;
            private bool? isInUse;
        }

        /// <summary>
        /// An observable list kept in step with the map. The constructor adds one view per map
        /// entry, and AddItem and RemoveKey update the list and the map together.
        /// </summary>
        private sealed class ItemViewCollection : System.Collections.ObjectModel.ObservableCollection<ItemView>
        {
            public ItemViewCollection(ReferenceMapDialog<T> dialog)
            {
                this.dialog = dialog;

                foreach (KeyValuePair<uint, T> pair in dialog.Map)
                {
                    ItemView view = new ItemView(dialog, pair.Key, pair.Value);
                    this.Add(view);
                }
            }

            public ItemView AddItem(T item)
            {
                uint key = this.dialog.Map.Add(item);
                ItemView view = new ItemView(this.dialog, key, item);

                this.Add(view);

                return view;
            }

            /// <summary>
            /// Removes the first view with that key, and calls Map.Remove even when no view
            /// matched.
            /// </summary>
            public void RemoveKey(uint key)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    ItemView view = this[i];
                    if (view.Key != key)
                    {
                        continue;
                    }

                    this.RemoveAt(i);
                    break;
                }

                this.dialog.Map.Remove(key);
            }

            public ItemView FindByKey(uint key)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    ItemView view = this[i];
                    if (view.Key != key)
                    {
                        continue;
                    }

                    return view;
                }

                return null;
            }

            private readonly ReferenceMapDialog<T> dialog;
        }

        private readonly string typeName;
        private readonly ReferenceMap<T> map;
        private readonly Model model;
        private readonly bool isSelectable;
        private readonly ItemViewCollection itemViews;
        /// <summary>
        /// True only while the deferred load binds the list.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Set by delete, edit and import. It is read only by EndMapEdit, to decide whether a
        /// selectable dialog discards its model edit.
        /// </summary>
        private bool isModified;
        /// <summary>
        /// Null means the set has not been fetched yet, or has been cleared since.
        /// </summary>
        private HashSet<uint> keysInUse;
        private uint? selectedKey;
        private bool? showCollectionButtonIsVisible = true;
        private bool showsCollection;
    }
}
