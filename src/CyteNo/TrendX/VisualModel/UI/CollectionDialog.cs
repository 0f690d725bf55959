/*
 * A WPF dialog base class that browses the collection files listed by a CollectionFileSetting. A
 * file combo box picks a CollectionFile, a group list box shows that file's groups, and an item
 * list box shows the items of the one selected group. UpdateVisual refreshes everything in a fixed
 * order: file list, current file, groups, items, then button states; the selection handlers rerun
 * only the later stages. Each group or item read or write is wrapped in Open/Close on a
 * CollectionFile under a wait cursor, and item data passes to and from subclasses through
 * temporary files. The dialog either returns loaded items through Items with DialogResult true, or
 * stores the caller's Items into the collection and closes with false; copied item ids are kept in
 * the editState fields until a paste.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.CollectionFiles;

namespace CyteNo.TrendX.VisualModel.UI
{
    public abstract partial class CollectionDialog : WindowEx
    {
        /// <summary>
        /// Supplies the file list, the label used in titles and messages, and the remembered file
        /// and group indices; it is loaded in the constructor and saved when the window closes.
        /// </summary>
        private readonly CollectionFileSetting setting;

        /// <summary>
        /// When false, dialogPanel is collapsed on load and double-clicking an item never returns a
        /// result.
        /// </summary>
        private readonly bool enablesResult;

        /// <summary>
        /// Chooses whether the get button accepts any non-empty selection or exactly one item.
        /// </summary>
        private readonly bool getsMultiItems;

        /// <summary>
        /// Applied to each item's data, loaded with regulates false; items it rejects are shown at
        /// half opacity and keep the get button disabled. When null, every item is enabled.
        /// </summary>
        private readonly Predicate<object> filter;

        /// <summary>
        /// Created by UpdateFiles for the selected file; it stays null when the combo box has no
        /// selection or the entry has no source.
        /// </summary>
        private CollectionFile currentFile;

        /// <summary>
        /// Bound as the group list's ItemsSource; null when no file is open or the group read
        /// failed. Handlers add and remove views in place instead of reloading.
        /// </summary>
        private ObservableCollection<GroupView> groupViews;

        /// <summary>
        /// Bound as the item list's ItemsSource; null unless exactly one group is selected and its
        /// items were read.
        /// </summary>
        private ObservableCollection<ItemView> itemViews;

        /// <summary>
        /// Starts as a copy of the caller's items to be stored; getItemsButton_Click replaces its
        /// contents with the loaded results.
        /// </summary>
        private readonly List<object> items = new List<object>();

        /// <summary>
        /// File the copied items came from. It is non-null exactly when editStateSources is
        /// non-null, because copy sets both and every clear resets both.
        /// </summary>
        private CollectionFile editStateCollectionFile;

        /// <summary>
        /// Group id recorded at copy time; it is only used to drop the copy when that group is
        /// deleted. -1 after clearing.
        /// </summary>
        private int editStateId;

        /// <summary>
        /// Item ids recorded by copy and read back one by one by paste.
        /// </summary>
        private int[] editStateSources;

        /// <summary>
        /// True while UpdateVisual runs from Loaded or after the file settings dialog. The
        /// selection handlers then return early, so selections set during the rebuild neither
        /// overwrite the stored indices nor trigger partial updates.
        /// </summary>
        private bool initializingVisual;

        private bool getItemsButtonIsVisible = true;

        private bool setItemsButtonIsVisible = true;

        /// <summary>
        /// The caller's sequence is copied into this dialog's own list, so clearing Items later
        /// leaves the caller's sequence untouched; a null sequence gives an empty list, which keeps
        /// the add and overwrite buttons disabled. The controls are filled later, on Loaded, not
        /// here.
        /// </summary>
        protected CollectionDialog(CollectionFileSetting setting, IEnumerable<object> items, bool enablesResult, bool getsMultiItems, Predicate<object> filter)
        {
            this.InitializeComponent();
            this.setting = setting;
            this.enablesResult = enablesResult;
            this.getsMultiItems = getsMultiItems;
            this.filter = filter;
            if (items != null)
            {
                this.items.AddRange(items);
            }

            // Loaded before the window appears so that the file list and the remembered indices
            // are ready for UpdateVisual.
            this.setting.Load();

            this.Loaded += this.this_Loaded;
            this.Closed += this.this_Closed;

            this.addGroupButton.Click += this.addGroupButton_Click;
            this.deleteGroupsButton.Click += this.deleteGroupsButton_Click;
            this.editGroupButton.Click += this.editGroupButton_Click;

            this.deleteItemsButton.Click += this.deleteItemsButton_Click;
            this.editItemButton.Click += this.editItemButton_Click;
            this.copyItemsButton.Click += this.copyItemsButton_Click;
            this.pasteItemsButton.Click += this.pasteItemsButton_Click;
        }

        /// <summary>
        /// Both accessors go through the field, so the control's Visibility changes only when the
        /// value actually differs.
        /// </summary>
        public bool GetItemsButtonIsVisible
        {
            get
            {
                return this.getItemsButtonIsVisible;
            }

            set
            {
                if (value != this.getItemsButtonIsVisible)
                {
                    this.getItemsButtonIsVisible = value;

                    Visibility visibility = this.getItemsButtonIsVisible ? Visibility.Visible : Visibility.Collapsed;
                    this.getItemsButton.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Controls the add and overwrite buttons together, because both store the caller's items
        /// into the collection.
        /// </summary>
        public bool SetItemsButtonIsVisible
        {
            get
            {
                return this.setItemsButtonIsVisible;
            }

            set
            {
                if (value != this.setItemsButtonIsVisible)
                {
                    this.setItemsButtonIsVisible = value;

                    Visibility visibility = this.setItemsButtonIsVisible ? Visibility.Visible : Visibility.Collapsed;

                    this.addItemsButton.Visibility = visibility;
                    this.overwriteItemButton.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// The same list object that the dialog mutates. After a successful get it holds the loaded
        /// data in selection order, and after a failed get it is empty.
        /// </summary>
        public List<object> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// The message's {0} receives the setting's label. Cancel is the default button, and the
        /// result is true only for OK. Paste and multi-item add use it as their confirmation too,
        /// not only the deletes.
        /// </summary>
        private bool ConfirmDelete(string message)
        {
            string text = string.Format(message, this.setting.Label);

            MessageBoxResult result = TrendXApplication.MessageBox(this, text, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            return result == MessageBoxResult.OK;
        }

        private void ShowError(string message, Exception exception)
        {
            // The exception text is appended before formatting, so the label still fills {0} of
            // the caller's message.
            string text = string.Format(message + '\n' + exception.Message, this.setting.Label);

            TrendXApplication.MessageBox(this, text, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Builds the text now but shows the box later, queued at Background priority on the
        /// dispatcher. UpdateGroups and UpdateItems use it so the modal box does not open while a
        /// refresh is still setting list sources and selections.
        /// </summary>
        private void ShowErrorLater(string message, Exception exception)
        {
            string text = string.Format(message + '\n' + exception.Message, this.setting.Label);

            Dispatcher.CurrentDispatcher.BeginInvoke(
                new Action(
                    () =>
                    TrendXApplication.MessageBox(this, text, MessageBoxButton.OK, MessageBoxImage.Error)),
                DispatcherPriority.Background);
        }

        /// <summary>
        /// A null path means no temp file was created yet. Any deletion error is swallowed, so
        /// cleanup in finally blocks never hides the exception that got there first.
        /// </summary>
        private static void DeleteFile(string path)
        {
            if (path == null)
            {
                return;
            }

            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cuts the name so that the name plus the formatted suffix fits ItemNameMaxLength. For
        /// example, with a maximum of 32 and a 3-character suffix, a 40-character name is cut to 29
        /// characters before the suffix is added.
        /// </summary>
        private static string AddSubName(string name, int subNameIndex)
        {
            string addition = string.Format("", subNameIndex);

            int maxLength = CollectionFile.ItemNameMaxLength - addition.Length;

            string result = name;
            if (result.Length > maxLength)
            {
                result = result.Substring(0, maxLength);
            }

            return result + addition;
        }

        private void UpdateFiles()
        {
            // Reset first, so a missing selection leaves no file from the previous choice.
            this.currentFile = null;

            FileView fileView = (FileView)this.fileComboBox.SelectedItem;
            if (fileView != null)
            {
                CollectionFileSetting.File current = fileView.Source;
                if (current != null)
                {
                    this.currentFile = this.setting.CreateCollection(current);
                }
            }
        }

        private void UpdateFileComboBox()
        {
            // Each setting file is wrapped in a FileView so the combo box can show its Name.
            this.fileComboBox.ItemsSource = this.setting.Files.Select(curFile => new FileView(curFile)).ToArray();

            int index = this.setting.CurrentFileIndex;
            // A stored index outside the list falls back to the first entry.
            this.fileComboBox.SelectedIndex = index >= 0 && index < this.fileComboBox.Items.Count ? index : 0;
        }

        private void UpdateGroups()
        {
            // If the file is missing, fails to open or returns no groups, groupViews stays null,
            // and UpdateButtons then disables adding groups.
            this.groupViews = null;

            if (this.currentFile != null)
            {
                Cursor prevCursor = Mouse.OverrideCursor;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    // The parameterless Open is used for reads; the handlers call Open(true)
                    // before they write.
                    this.currentFile.Open();

                    CollectionFile.GroupInformation[] groupInfs = this.currentFile.GetGroups();
                    if (groupInfs != null)
                    {
                        this.groupViews = new ObservableCollection<GroupView>(groupInfs.Select(groupInf => new GroupView(groupInf)));
                    }
                }
                catch (Exception ex)
                {
                    this.ShowErrorLater("", ex);
                }
                finally
                {
                    // Runs even if Open or GetGroups threw, and the previous cursor is restored
                    // rather than simply cleared.
                    this.currentFile.Close();

                    Mouse.OverrideCursor = prevCursor;
                }
            }

            this.groupListBox.ItemsSource = this.groupViews;
            if (this.groupViews == null)
            {
                return;
            }

            // The remembered group index is clamped to 0 when it no longer fits the list, for
            // example after switching to a file with fewer groups.
            int index = this.setting.CurrentGroupIndex;
            if (index < 0 || index >= this.groupListBox.Items.Count)
            {
                index = 0;
            }

            this.groupListBox.SelectedIndex = index;
            // Setting SelectedIndex raises groupListBox_SelectionChanged unless initializingVisual
            // is set, which is how the item list follows a file change.
            this.groupListBox.ScrollIntoView(this.groupListBox.SelectedItem);
        }

        private void UpdateItems()
        {
            this.itemViews = null;

            System.Collections.IList selectedGroups = this.groupListBox.SelectedItems;
            // With zero or several groups selected, no items are read and the item list is
            // cleared.
            if (selectedGroups.Count == 1)
            {
                if (this.currentFile != null)
                {
                    Cursor prevCursor = Mouse.OverrideCursor;
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;

                        this.currentFile.Open();

                        GroupView groupView = (GroupView)this.groupListBox.SelectedItem;
                        int groupId = groupView.Id;
                        CollectionFile.ItemInformation[] itemInfs = this.currentFile.GetItems(groupId);

                        if (itemInfs != null)
                        {
                            // Judging the filter needs each item's real data, so every item is
                            // extracted and loaded here, which costs one GetItemData and LoadData
                            // per item.
                            if (this.filter != null)
                            {
                                ItemView[] itemViews = new ItemView[itemInfs.Length];
                                string tempPath = null;
                                try
                                {
                                    // A single temp file is reused for all items, each GetItemData
                                    // overwriting it, and it is deleted once after the loop.
                                    tempPath = System.IO.Path.GetTempFileName();

                                    for (int i = 0; i < itemInfs.Length; i++)
                                    {
                                        CollectionFile.ItemInformation itemInf = itemInfs[i];
                                        this.GetItemData(this.currentFile, itemInf.Id, tempPath);
                                        // Loaded with regulates false; only getItemsButton_Click
                                        // loads with true.
                                        object thumbnail = this.LoadData(itemInf, tempPath, false);
                                        bool isEnabled = this.filter(thumbnail);
                                        ItemView itemView = new ItemView(itemInf, isEnabled);
                                        itemViews[i] = itemView;
                                    }
                                }
                                finally
                                {
                                    DeleteFile(tempPath);
                                }

                                this.itemViews = new ObservableCollection<ItemView>(itemViews);
                            }
                            else
                            {
                                this.itemViews = new ObservableCollection<ItemView>(itemInfs.Select(itemInf => new ItemView(itemInf, true)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ShowErrorLater("", ex);
                    }
                    finally
                    {
                        this.currentFile.Close();

                        Mouse.OverrideCursor = prevCursor;
                    }
                }
            }

            this.itemListBox.ItemsSource = this.itemViews;
            // With no items, the selection is cleared; otherwise the first item in sort order is
            // selected, which refreshes the description through itemListBox_SelectionChanged.
            if (this.itemViews == null || this.itemViews.Count == 0)
            {
                this.itemListBox.SelectedIndex = -1;
                this.itemListBox.ScrollIntoView(null);
            }
            else
            {
                this.itemListBox.SelectedIndex = 0;
                this.itemListBox.ScrollIntoView(this.itemListBox.SelectedItem);
            }
        }

        /// <summary>
        /// The group buttons depend on how many groups are selected. Adding a group needs a loaded
        /// group list, because the unique-name check scans groupViews.
        /// </summary>
        private void UpdateButtons()
        {
            System.Collections.IList selectedItems = this.groupListBox.SelectedItems;
            int count = selectedItems.Count;

            this.addGroupButton.IsEnabled = this.groupViews != null;
            this.deleteGroupsButton.IsEnabled = count != 0;
            this.editGroupButton.IsEnabled = count == 1;

            this.UpdateResultButtons();
        }

        /// <summary>
        /// The get button needs every selected item to be enabled, plus one item, or any number
        /// above zero when getsMultiItems is set. All() is true for an empty selection, so the
        /// count test is what blocks it. Adding needs caller items and a loaded item list.
        /// Overwriting needs exactly one caller item and one selected item.
        /// </summary>
        private void UpdateResultButtons()
        {
            System.Collections.IList selectedItems = this.itemListBox.SelectedItems;
            int count = selectedItems.Count;

            bool allEnabled = selectedItems.OfType<ItemView>().All(viw => viw.IsEnabled);

            this.getItemsButton.IsEnabled = allEnabled && (this.getsMultiItems ? count != 0 : count == 1);
            this.addItemsButton.IsEnabled = this.Items.Count != 0 && this.itemViews != null;
            this.overwriteItemButton.IsEnabled = this.Items.Count == 1 && count == 1;
        }

        private void UpdateItemButtons()
        {
            System.Collections.IList selectedItems = itemListBox.SelectedItems;
            int count = selectedItems.Count;

            deleteItemsButton.IsEnabled = count != 0;
            editItemButton.IsEnabled = count == 1;
            copyItemsButton.IsEnabled = count != 0;
            // Paste needs a target item list and a pending copy; the copy may come from another
            // file or group.
            pasteItemsButton.IsEnabled = itemViews != null && editStateCollectionFile != null;

            if (count != 0)
            {
                if (count == 1)
                {
                    ItemView view = (ItemView)itemListBox.SelectedItem;
                    descriptionNameTextBlock.Text = view.Name;
                    descriptionTextTextBlock.Text = view.Description;
                }
                else
                {
                    // With three items selected, for example, the name line reads "3 items are
                    // selected." and the description is cleared.
                    descriptionNameTextBlock.Text = string.Format("{0} items are selected.", count, this.setting.Label);
                    descriptionTextTextBlock.Text = null;
                }
            }
            else
            {
                descriptionNameTextBlock.Text = null;
                descriptionTextTextBlock.Text = null;
            }

            this.UpdateResultButtons();
        }

        /// <summary>
        /// The order matters: UpdateFiles reads the combo selection that UpdateFileComboBox set,
        /// UpdateItems reads the group selection that UpdateGroups set, and the button updates read
        /// both lists.
        /// </summary>
        private void UpdateVisual()
        {
            this.UpdateFileComboBox();
            this.UpdateFiles();
            this.UpdateGroups();
            this.UpdateItems();

            this.UpdateButtons();
            this.UpdateItemButtons();
        }

        /// <summary>
        /// Base for the names of items created by addItemsButton_Click; subclasses can override it
        /// to name each item from its content.
        /// </summary>
        protected virtual string GetDefaultItemLabel(object item)
        {
            return this.setting.Label;
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.enablesResult)
            {
                this.dialogPanel.Visibility = Visibility.Collapsed;
            }

            string label = this.setting.Label;
            // The label is put in front of the Title and label text already set on the controls.
            this.Title = label + this.Title;
            this.label.Content = label + this.label.Content;

            // Both lists sort by Id in their views, so the list box index order can differ from
            // the order of groupViews and itemViews.
            SortDescription sd = new SortDescription("Id", ListSortDirection.Ascending);
            this.itemListBox.Items.SortDescriptions.Add(sd);
            this.groupListBox.Items.SortDescriptions.Add(sd);

            // Filling is deferred to DataBind priority, after loading completes. The flag
            // suppresses the selection handlers while everything is set, and then focus moves to
            // the first focusable control.
            Dispatcher.CurrentDispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        this.initializingVisual = true;

                        this.UpdateVisual();

                        this.initializingVisual = false;

                        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }),
                DispatcherPriority.DataBind);
        }

        private void this_Closed(object sender, EventArgs e)
        {
            // Persists the current file and group indices that the selection handlers recorded.
            this.setting.Save();
        }

        #region file

        /// <summary>
        /// Saves the new file index and reloads the groups. The item list then follows through
        /// groupListBox_SelectionChanged when UpdateGroups sets the group selection.
        /// </summary>
        private void fileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.initializingVisual)
            {
                return;
            }

            this.setting.CurrentFileIndex = this.fileComboBox.SelectedIndex;

            this.UpdateFiles();
            this.UpdateGroups();
        }

        private void fileEditButton_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialog is owned by this dialog's window; anything other than OK leaves
            // the current view unchanged.
            bool? result = new CollectionFileSettingDialog(this.setting.CollectionFileType){Owner = WindowUtility.GetWindowFromVisual(this)}.ShowDialog();
            if (result != true)
            {
                return;
            }

            // Reloads the edited settings, then stores the current combo position so
            // UpdateFileComboBox reselects the same index after rebuilding the list.
            this.setting.Load();
            this.setting.CurrentFileIndex = this.fileComboBox.SelectedIndex;

            this.initializingVisual = true;

            this.UpdateVisual();

            this.initializingVisual = false;
        }

        #endregion

        #region group

        /// <summary>
        /// With several groups selected, SelectedIndex is the first selected one, and UpdateItems
        /// clears the item list.
        /// </summary>
        private void groupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.initializingVisual)
            {
                return;
            }

            this.setting.CurrentGroupIndex = this.groupListBox.SelectedIndex;

            this.UpdateItems();
            this.UpdateButtons();
        }

        /// <summary>
        /// The Delete key reuses the delete handler, including its confirmation, and marks the key
        /// as handled.
        /// </summary>
        private void groupListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }

            this.deleteGroupsButton_Click(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Finds a free name: the candidate starts as baseName, and while any group already has
        /// that name the counter rises and the candidate becomes baseName followed by "New i". The
        /// first unused i wins.
        /// </summary>
        private void addGroupButton_Click(object sender, RoutedEventArgs e)
        {
            CollectionFile.GroupInformation groupInf;
            {
                string baseName = "";
                string name = baseName;

                int i = 0;
                while (this.groupViews.Any(viw => viw.Name == name))
                {
                    i++;

                    name = baseName + string.Format("New {0}", i);
                }

                groupInf = new CollectionFile.GroupInformation(name);
                // The group dialog can change groupInf in place, so the name written and shown is
                // read from groupInf afterwards.
                bool? result = new CollectionGroupDialog(groupInf, true){Owner = WindowUtility.GetWindowFromVisual(this)}.ShowDialog();
                if (result != true)
                {
                    return;
                }
            }

            int id;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                this.currentFile.Open(true);
                // AddGroup returns the new group's id, which becomes the key of its view.
                id = this.currentFile.AddGroup(groupInf);
            }
            catch (Exception ex)
            {
                this.ShowError("", ex);
                return;
            }
            finally
            {
                this.currentFile.Close();

                Mouse.OverrideCursor = null;
            }

            GroupView groupView = new GroupView(id, groupInf.Name);
            this.groupViews.Add(groupView);

            // The selection is replaced by the new group alone, which loads its item list through
            // the selection handler.
            this.groupListBox.UnselectAll();
            this.groupListBox.SelectedItem = groupView;
            this.groupListBox.ScrollIntoView(this.groupListBox.SelectedItem);
        }

        private void deleteGroupsButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ConfirmDelete(""))
            {
                return;
            }

            // A set of the selected views, so the removal loop and the position search below can
            // test membership directly.
            HashSet<GroupView> selectedViws = new HashSet<GroupView>(this.groupListBox.SelectedItems.Cast<GroupView>());

            // This is a lazy projection over the set, so it is evaluated again each time it is
            // enumerated, both by DeleteGroups and by the edit-state check.
            IEnumerable<int> ids = selectedViws.Select(viw => viw.Id);
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.currentFile.Open(true);
                    this.currentFile.DeleteGroups(ids);
                }
                catch (Exception ex)
                {
                    this.ShowError("", ex);
                    return;
                }
                finally
                {
                    this.currentFile.Close();

                    Mouse.OverrideCursor = null;
                }
            }

            // A pending copy from a deleted group of this file is dropped, since its items went
            // with the group.
            if (this.currentFile == this.editStateCollectionFile && ids.Contains(this.editStateId))
            {
                this.editStateCollectionFile = null;
                this.editStateId = -1;
                this.editStateSources = null;
            }

            // Finds where the first deleted group sits in groupViews. After removal, that position
            // is selected again, so the next remaining group takes its place; it is clamped to the
            // last index, and it becomes -1 when no groups remain.
            int index = 0;
            for (int i = 0; i < this.groupViews.Count; i++)
            {
                if (selectedViws.Contains(this.groupViews[i]))
                {
                    index = i;

                    break;
                }
            }

            foreach (GroupView viw in selectedViws)
            {
                this.groupViews.Remove(viw);
            }

            if (index >= this.groupViews.Count)
            {
                index = this.groupViews.Count - 1;
            }

            this.groupListBox.SelectedIndex = index;
            this.groupListBox.ScrollIntoView(this.groupListBox.SelectedItem);
        }

        private void editGroupButton_Click(object sender, RoutedEventArgs e)
        {
            GroupView groupView = (GroupView)this.groupListBox.SelectedItem;
            // Built from the view's id and name; the dialog edits this copy, and the view changes
            // only after SetGroup succeeds.
            CollectionFile.GroupInformation groupInf = new CollectionFile.GroupInformation(groupView.Id, groupView.Name);
            bool? result = new CollectionGroupDialog(groupInf, false){Owner = WindowUtility.GetWindowFromVisual(this)}.ShowDialog();
            if (result != true)
            {
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                this.currentFile.Open(true);
                this.currentFile.SetGroup(groupInf);
            }
            catch (Exception ex)
            {
                this.ShowError("", ex);
                return;
            }
            finally
            {
                this.currentFile.Close();

                Mouse.OverrideCursor = null;
            }

            groupView.Name = groupInf.Name;

            // Removing and re-adding the view makes the list's Id-sorted view place it again.
            this.groupViews.Remove(groupView);
            this.groupViews.Add(groupView);

            this.groupListBox.SelectedItem = groupView;
            this.groupListBox.ScrollIntoView(this.groupListBox.SelectedItem);
        }

        #endregion

        #region item

        /// <summary>
        /// Changing the item selection only touches buttons and the description; no file access.
        /// </summary>
        private void itemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.initializingVisual)
            {
                return;
            }

            this.UpdateItemButtons();
        }

        private void itemListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }

            this.deleteItemsButton_Click(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// A double-click acts as the get button only when returning results is possible and
        /// currently allowed, and only for the left button.
        /// </summary>
        private void itemListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!this.GetItemsButtonIsVisible)
            {
                return;
            }

            if (!this.enablesResult)
            {
                return;
            }

            if (!this.getItemsButton.IsEnabled)
            {
                return;
            }

            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // The hit test on the selected item's container makes double-clicks that land outside
            // that item, such as on empty space in the list, do nothing.
            ListBoxItem item = this.itemListBox.ItemContainerGenerator.ContainerFromIndex(this.itemListBox.SelectedIndex) as ListBoxItem;
            if (item == null)
            {
                return;
            }

            Point position = e.GetPosition(item);
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(item, position);
            if (hitTestResult == null || hitTestResult.VisualHit == null)
            {
                return;
            }

            this.getItemsButton_Click(sender, e);
            e.Handled = true;
        }

        private void deleteItemsButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ConfirmDelete(""))
            {
                return;
            }

            // The deleted views, kept so the position search and the removal below can test
            // membership.
            HashSet<ItemView> srcViws = new HashSet<ItemView>(this.itemListBox.SelectedItems.Cast<ItemView>());

            IEnumerable<int> ids = srcViws.Select(viw => viw.Id);

            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.currentFile.Open(true);
                    this.currentFile.DeleteItems(ids);
                }
                catch (Exception ex)
                {
                    this.ShowError("", ex);
                    return;
                }
                finally
                {
                    this.currentFile.Close();

                    Mouse.OverrideCursor = null;
                }
            }

            if (this.currentFile == this.editStateCollectionFile)
            {
                // editStateSources is non-null here because it is set and cleared together with
                // editStateCollectionFile. Only ids are compared, not the group, and the copy is
                // dropped once none of its items remain.
                this.editStateSources = this.editStateSources.Where(id => !ids.Contains(id)).ToArray();
                if (this.editStateSources.Length == 0)
                {
                    this.editStateCollectionFile = null;
                    this.editStateId = -1;
                    this.editStateSources = null;
                }
            }

            // The view is refreshed first so that Items reflects the current sort order. The
            // position found below is then a list box index, matching what SelectedIndex expects.
            this.itemListBox.Items.Refresh();

            int index = 0;
            for (int i = 0; i < this.itemListBox.Items.Count; i++)
            {
                if (srcViws.Contains((ItemView)this.itemListBox.Items[i]))
                {
                    index = i;

                    break;
                }
            }

            foreach (ItemView viw in srcViws)
            {
                this.itemViews.Remove(viw);
            }

            if (index >= this.itemViews.Count)
            {
                index = this.itemViews.Count - 1;
            }

            this.itemListBox.SelectedIndex = index;
            // Scrolling and focusing are delayed through ItemsControlUtility, after the list has
            // updated for the removed views.
            ItemsControlUtility.DelayScrollIntoViewAndFocus(this.itemListBox, this.itemListBox.SelectedItem);
        }

        private void editItemButton_Click(object sender, RoutedEventArgs e)
        {
            ItemView viw = (ItemView)this.itemListBox.SelectedItem;

            // The thumbnail is left null because this edit only changes the name and description,
            // which go through SetItemInformation; its returned int is not used.
            CollectionFile.ItemInformation itemInf = new CollectionFile.ItemInformation(viw.Id, viw.Name, viw.Description, null);
            bool? result = new CollectionItemDialog(itemInf, this.setting, false){Owner = WindowUtility.GetWindowFromVisual(this)}.ShowDialog();
            if (result != true)
            {
                return;
            }

            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.currentFile.Open(true);
                    this.SetItemInformation(this.currentFile, itemInf);
                }
                catch (Exception ex)
                {
                    this.ShowError("", ex);
                    return;
                }
                finally
                {
                    this.currentFile.Close();

                    Mouse.OverrideCursor = null;
                }
            }

            viw.Name = itemInf.Name;
            viw.Description = itemInf.Description;

            // Detaching and reattaching ItemsSource rebuilds the item containers from itemViews;
            // the edited view is then selected again.
            this.itemListBox.ItemsSource = null;
            this.itemListBox.ItemsSource = this.itemViews;
            this.itemListBox.SelectedItem = viw;
            ItemsControlUtility.DelayScrollIntoViewAndFocus(this.itemListBox, this.itemListBox.SelectedItem);
        }

        /// <summary>
        /// Copy records only the source file, the group id and the item ids; no data is read until
        /// paste, so the items must still exist in that file then.
        /// </summary>
        private void copyItemsButton_Click(object sender, RoutedEventArgs e)
        {
            GroupView groupView = (GroupView)this.groupListBox.SelectedItem;

            HashSet<ItemView> srcViws = new HashSet<ItemView>(this.itemListBox.SelectedItems.Cast<ItemView>());

            this.editStateCollectionFile = this.currentFile;
            this.editStateId = groupView.Id;
            this.editStateSources = srcViws.Select(viw => viw.Id).ToArray();

            this.UpdateItemButtons();
        }

        private void pasteItemsButton_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation message is formatted with the number of copied items.
            string message = string.Format("", this.editStateSources.Length);

            if (!this.ConfirmDelete(message))
            {
                return;
            }

            GroupView groupView = (GroupView)this.groupListBox.SelectedItem;
            int groupId = groupView.Id;
            List<ItemView> itemViws = new List<ItemView>();

            string tempPath = null;
            // Each item is read from the source file and written to the current file in two
            // separate Open/Close rounds, so the two files are never open together, even when they
            // are the same file.
            foreach (int id in this.editStateSources)
            {
                CollectionFile.ItemInformation itemInf;
                bool isEnabled;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.editStateCollectionFile.Open();
                    itemInf = this.editStateCollectionFile.GetItem(id);

                    // A single temp file, created on first use, carries each item's data from
                    // GetItemData to SetItemDetail and is deleted after the loop.
                    if (tempPath == null)
                    {
                        tempPath = System.IO.Path.GetTempFileName();
                    }

                    this.GetItemData(this.editStateCollectionFile, id, tempPath);
                    object data = this.LoadData(itemInf, tempPath, false);
                    isEnabled = this.filter != null ? this.filter(data) : true;
                }
                catch (Exception ex)
                {
                    this.ShowError("", ex);
                    // A failure stops the loop; items pasted before it stay stored, shown and
                    // selected.
                    break;
                }
                finally
                {
                    this.editStateCollectionFile.Close();

                    Mouse.OverrideCursor = null;
                }

                string viewName = itemInf.Name;
                int subNameIndex = 0;
                // The plain name is tried first and then suffixes 1, 2 and so on, checked against
                // all shown items, including ones pasted moments ago. Pasting "A" into a group
                // with "A" and "A" plus suffix 1 ends at suffix 2.
                while (this.itemViews.Any(viw => viw.Name == viewName))
                {
                    subNameIndex++;
                    viewName = AddSubName(itemInf.Name, subNameIndex);
                }

                itemInf.Name = viewName;

                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.currentFile.Open(true);
                    this.SetItemDetail(this.currentFile, groupId, itemInf, tempPath);
                }
                catch (Exception ex)
                {
                    this.ShowError("", ex);
                    break;
                }
                finally
                {
                    this.currentFile.Close();

                    Mouse.OverrideCursor = null;
                }

                ItemView itemView = new ItemView(itemInf, isEnabled);
                this.itemViews.Add(itemView);
                itemViws.Add(itemView);
            }

            DeleteFile(tempPath);

            // The view is refreshed so the Id sort includes the new views before they are selected
            // as a group.
            this.itemListBox.Items.Refresh();
            this.itemListBox.UnselectAll();
            foreach (ItemView itemView in itemViws)
            {
                this.itemListBox.SelectedItems.Add(itemView);
            }

            ItemsControlUtility.DelayScrollIntoViewAndFocus(this.itemListBox, this.itemListBox.SelectedItem);
        }

        private void addItemsButton_Click(object sender, RoutedEventArgs e)
        {
            // More than one caller item needs confirmation, because those items are stored without
            // the item dialog; the message is formatted with the count.
            if (this.Items.Count != 1)
            {
                string message = string.Format("", this.Items.Count);

                if (!this.ConfirmDelete(message))
                {
                    return;
                }
            }

            foreach (object item in this.items)
            {
                string defaultName = this.GetDefaultItemLabel(item);
                // Unlike paste, new names always carry a suffix, starting at 1 and rising until no
                // shown item uses it.
                int subNameIndex = 1;
                string viewName = AddSubName(defaultName, subNameIndex);

                while (this.itemViews.Any(viw => viw.Name == viewName))
                {
                    subNameIndex++;
                    viewName = AddSubName(defaultName, subNameIndex);
                }

                object thumbnail = this.GetThumbnail(item);
                var itemInf = new CollectionFile.ItemInformation(viewName, null, thumbnail);
                // Only a single item is shown in the item dialog for editing, and cancelling it
                // stores nothing.
                if (this.Items.Count == 1)
                {
                    bool? result = new CollectionItemDialog(itemInf, this.setting, true){Owner = WindowUtility.GetWindowFromVisual(this)}.ShowDialog();
                    if (result != true)
                    {
                        return;
                    }
                }

                GroupView groupView = (GroupView)this.groupListBox.SelectedItem;
                int groupId = groupView.Id;

                string tempPath = null;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.currentFile.Open(true);
                    // Each item gets its own temp file, written by SaveData and then stored with
                    // SetItemDetail under the selected group.
                    tempPath = System.IO.Path.GetTempFileName();

                    this.SaveData(item, tempPath);
                    this.SetItemDetail(this.currentFile, groupId, itemInf, tempPath);
                }
                catch (Exception ex)
                {
                    // On failure the dialog stays open; items stored earlier in the loop remain in
                    // the file.
                    this.ShowError("", ex);
                    return;
                }
                finally
                {
                    DeleteFile(tempPath);
                    this.currentFile.Close();

                    Mouse.OverrideCursor = null;
                }
            }

            // Closes the dialog without a result once every item is stored, so the item list is
            // not updated here.
            this.DialogResult = false;
        }

        #endregion

        #region result

        private void getItemsButton_Click(object sender, RoutedEventArgs e)
        {
            // Items is reused for the results, so the caller's own items are replaced.
            this.Items.Clear();

            foreach (ItemView view in this.itemListBox.SelectedItems)
            {
                var itemInformation = new CollectionFile.ItemInformation(view.Id, view.Name, view.Description, view.Thumbnail);
                string tempPath = null;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    this.currentFile.Open();
                    tempPath = System.IO.Path.GetTempFileName();

                    this.GetItemData(this.currentFile, view.Id, tempPath);
                    // Loaded with regulates true, the only path that does so.
                    object data = this.LoadData(itemInformation, tempPath, true);
                    this.Items.Add(data);
                }
                catch (Exception err)
                {
                    // On any failure the partial results are discarded, and the result buttons are
                    // updated because add and overwrite depend on Items.Count.
                    this.Items.Clear();
                    this.UpdateResultButtons();

                    this.ShowError("로드 오류 발생", err);

                    return;
                }
                finally
                {
                    DeleteFile(tempPath);
                    this.currentFile.Close();

                    Mouse.OverrideCursor = null;
                }
            }

            // Reached only when every selected item loaded; the caller reads the results from
            // Items.
            this.DialogResult = true;
        }

        private void overwriteItemButton_Click(object sender, RoutedEventArgs e)
        {
            // The overwrite button is enabled only with exactly one caller item, so index 0 is
            // that item.
            object data = this.Items[0];

            ItemView view = (ItemView)this.itemListBox.SelectedItem;

            object thumbnail = this.GetThumbnail(data);
            // Keeps the selected item's id, name and description, but takes the thumbnail from the
            // caller's item; the dialog may edit the name and description first.
            var itemInfo = new CollectionFile.ItemInformation(view.Id, view.Name, view.Description, thumbnail);
            bool? result = new CollectionItemDialog(itemInfo, this.setting, false){Owner = WindowUtility.GetWindowFromVisual(this)}.ShowDialog();
            if (result != true)
            {
                return;
            }

            string tempPath = null;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                this.currentFile.Open(true);
                tempPath = System.IO.Path.GetTempFileName();

                this.SaveData(data, tempPath);
                // Writes the caller's data under the existing item id, passing -1 as the group id
                // rather than the selected group.
                this.SetItemDetail(this.currentFile, -1, itemInfo, tempPath);
            }
            catch (Exception err)
            {
                this.ShowError("", err);
                return;
            }
            finally
            {
                DeleteFile(tempPath);
                this.currentFile.Close();

                Mouse.OverrideCursor = null;
            }

            // Closes without a result after a successful overwrite; a failure keeps the dialog
            // open.
            this.DialogResult = false;
        }

        #endregion

        /// <summary>
        /// Called on a caller item to build the thumbnail stored with a new or overwritten item.
        /// </summary>
        protected abstract object GetThumbnail(object item);

        /// <summary>
        /// Must write the caller's item to dataPath; its output is passed directly to
        /// SetItemDetail.
        /// </summary>
        protected abstract void SaveData(object item, string dataPath);

        /// <summary>
        /// Reads data that GetItemData wrote to dataPath; the shown callers pass regulates true
        /// only when producing the dialog's results.
        /// </summary>
        protected abstract object LoadData(CollectionFile.ItemInformation info, string dataPath, bool regulates);

        /// <summary>
        /// Used only to store edited names and descriptions of an existing item, with the file
        /// already opened for writing.
        /// </summary>
        protected abstract int SetItemInformation(CollectionFile currentFile, CollectionFile.ItemInformation info);

        /// <summary>
        /// Stores the item information together with the data file under the given group id;
        /// callers open the file for writing first.
        /// </summary>
        protected abstract void SetItemDetail(CollectionFile currentFile, int groupId, CollectionFile.ItemInformation info, string dataPath);

        /// <summary>
        /// Must write the stored data of item id to dataPath; callers open the file first and reuse
        /// the path for LoadData or SetItemDetail.
        /// </summary>
        protected abstract void GetItemData(CollectionFile currentFile, int id, string dataPath);

        /// <summary>
        /// Combo box entry that keeps the setting file for UpdateFiles and exposes its Name for
        /// display.
        /// </summary>
        private sealed class FileView
        {
            private readonly CollectionFileSetting.File source;

            public FileView(CollectionFileSetting.File source)
            {
                this.source = source;
            }

            public CollectionFileSetting.File Source
            {
                get
                {
                    return this.source;
                }
            }

            public string Name
            {
                get
                {
                    return this.Source.Name;
                }
            }
        }

        /// <summary>
        /// List entry for a group: the Id is fixed and is both the sort key and the id passed to
        /// the file, while Name can change in place after an edit, raising PropertyChanged.
        /// </summary>
        private sealed class GroupView : INotifyPropertyChanged
        {
            private readonly int id;

            private string name;

            public GroupView(int id, string name)
            {
                this.id = id;
                this.name = name;
            }

            public GroupView(CollectionFile.GroupInformation source)
                : this(source.Id, source.Name)
            {
            }

            public int Id
            {
                get
                {
                    return this.id;
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }

                set
                {
                    this.name = value;

                    this.RaiseChanged("");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void RaiseChanged(string propertyName)
            {
                if (this.PropertyChanged == null)
                {
                    return;
                }

                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// List entry built from an ItemInformation. Name and Description change after edits and
        /// raise PropertyChanged; the thumbnail and the filter result are fixed when the view is
        /// created.
        /// </summary>
        private sealed class ItemView : INotifyPropertyChanged
        {
            private readonly int id;

            private string name;

            private string description;

            private readonly BitmapSource thumbnail;

            private readonly bool isEnabled;

            public ItemView(CollectionFile.ItemInformation source, bool isEnabled)
            {
                this.id = source.Id;

                this.name = source.Name;

                this.description = source.Description;

                this.thumbnail = source.Thumbnail;

                this.isEnabled = isEnabled;
            }

            public int Id
            {
                get
                {
                    return this.id;
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }

                set
                {
                    this.name = value;

                    this.RaiseChanged("");
                }
            }

            public string Description
            {
                get
                {
                    return this.description;
                }

                set
                {
                    this.description = value;

                    this.RaiseChanged("");
                }
            }

            /// <summary>
            /// Collapses the description part of the entry when the description is null or empty.
            /// </summary>
            public Visibility DescriptionVisibility
            {
                get
                {
                    if (!string.IsNullOrEmpty(this.Description))
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;
                }
            }

            public BitmapSource Thumbnail
            {
                get
                {
                    return this.thumbnail;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return this.isEnabled;
                }
            }

            /// <summary>
            /// Filtered-out items are drawn at half opacity but stay selectable, while they keep
            /// the get button disabled.
            /// </summary>
            public double Opacity
            {
                get
                {
                    if (!this.IsEnabled)
                    {
                        return 0.5;
                    }

                    return 1.0;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void RaiseChanged(string propertyName)
            {
                if (this.PropertyChanged == null)
                {
                    return;
                }

                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, e);
            }
        }
    }
}
