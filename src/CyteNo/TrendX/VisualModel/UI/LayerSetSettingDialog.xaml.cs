/*
 * Runs a modal editor over the model's layer sets: a list of sets, a name box and a tri-state
 * layer checklist. On load it copies the sets into an observable view bound to the list and opens
 * an update and edit scope on the model. Add, delete and move change the model's LayerSets and
 * that view in step, so the same index names the same set in both. Selection fills the name box
 * and check states, and edits to either write back to every selected set. OK validates, commits
 * the scope, records the selected index and refreshes commands and UI contents; any other close
 * discards the edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// LayerSetSettingDialog
    /// </summary>
    public sealed partial class LayerSetSettingDialog : Window
    {
        /// <summary>
        /// Source of LayerMap and LayerSets, and the target of the edit scope opened on load and
        /// closed by OK or by closing the window.
        /// </summary>
        private readonly Model model;
        /// <summary>
        /// Observable copy of LayerSets bound to the list box; it must get every insert and removal
        /// made to LayerSets, in the same order, or the indexes drift apart.
        /// </summary>
        private ObservableCollection<LayerSet> layerSetsView = null;
        /// <summary>
        /// Set while the selection handler writes the name box, so nameTextBox_TextChanged does not
        /// write that text back into the selected sets.
        /// </summary>
        private bool isNameUpdating = false;

        /// <summary>
        /// LayerSetSettingDialogの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="model">
        /// Modelオブジェクト。
        /// </param>
        public LayerSetSettingDialog(Model model)
        {
            this.InitializeComponent();
            this.model = model;
            // The edit scope opens in this_Loaded and is closed either by okButton_Click or, on
            // any other exit, by this_Closed.
            this.Loaded += this.this_Loaded;
            this.Closed += this.this_Closed;
        }
        private LayerMap LayerMap
        {
            get
            {
                return this.model.LayerMap;
            }
        }
        private LayerSets LayerSets
        {
            get
            {
                return this.model.LayerSets;
            }
        }
        private ObservableCollection<LayerSet> LayerSetsView
        {
            get
            {
                return this.layerSetsView;
            }
        }
        /// <summary>
        /// 選択項目を取得または設定します。
        /// </summary>
        public int? SelectedValue { get; set; }
        /// <summary>
        /// Opens the scopes from outer to inner: LayerSets update, model update, then a named model
        /// edit; EndEditLayerSets closes them in reverse.
        /// </summary>
        private void BeginEditLayerSets()
        {
            this.LayerSets.BeginUpdate();
            this.model.BeginUpdate();
            this.model.BeginEdit(SR.Get(SRID.LayerSetSettingEdit));
        }
        /// <summary>
        /// On commit the layer map is regulated before the edit closes; otherwise the edit is
        /// discarded first. The commit flag is passed on to both update scopes.
        /// </summary>
        private void EndEditLayerSets(bool commit)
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
            this.LayerSets.EndUpdate(commit);
        }
        /// <summary>
        /// Returns the indexes of items whose generated ListBoxItem is selected, ascending, or
        /// descending when reverse is true. Descending order lets callers remove items by index
        /// without shifting the indexes still to come.
        /// </summary>
        private int[] GetSelectedIndexes(bool reverse)
        {
            var viw = new
            {
                ItemContainerGenerator = this.layerSetListBox.ItemContainerGenerator,
            };
            IEnumerable<int> inds = Enumerable.Range(0, this.layerSetListBox.Items.Count).Where(idx =>
            {
                return viw.ItemContainerGenerator.ContainerFromIndex(idx) is ListBoxItem itm &&
                    itm.IsSelected;
            });
            if (reverse)
            {
                inds = inds.Reverse();
            }
            return inds.ToArray();
        }
        /// <summary>
        /// Negative or past-the-end indexes are ignored, so callers may pass -1 or a clamped count
        /// without checking.
        /// </summary>
        private void SelectLayerSet(int index)
        {
            if (index >= 0)
            {
                if (index < this.layerSetListBox.Items.Count)
                {
                    this.layerSetListBox.SelectedIndex = index;
                    this.layerSetListBox.ScrollIntoView(this.layerSetListBox.SelectedItem);
                }
            }
        }
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The view is built before the scope opens, so it mirrors the sets as they stand at
            // load.
            this.layerSetsView = new ObservableCollection<LayerSet>(this.LayerSets);
            this.layerSetListBox.ItemsSource = this.layerSetsView;
            this.layerListBox.Setup(this.model);
            this.BeginEditLayerSets();
            // A null SelectedValue selects the first set; with no sets, index 0 is past the end
            // and nothing is selected.
            this.SelectLayerSet(this.SelectedValue.GetValueOrDefault());
            if (this.layerSetListBox.HasItems)
            {
                ControlHelper.ListBoxSetFocus(this.layerSetListBox, true);
            }
            else
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        /// <summary>
        /// DialogResult is true only after okButton_Click has already committed. Cancel, the close
        /// box or any other exit rolls the edit back here.
        /// </summary>
        private void this_Closed(object sender, EventArgs e)
        {
            if (this.DialogResult ?? false)
            {
            }
            else
            {
                this.EndEditLayerSets(false);
            }
        }
        /// <summary>
        /// Up is disabled when the first set is selected and Down when the last is. Indexing
        /// LayerSets is reached only when something is selected, so an empty collection is never
        /// indexed.
        /// </summary>
        private void layerSetListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IList itms = this.layerSetListBox.SelectedItems;
            int itmCnt = itms.Count;
            bool canDel = 0 < itmCnt;
            bool canUp = canDel && !itms.Contains(this.LayerSets[0]);
            bool canDown = canDel && !itms.Contains(this.LayerSets[this.LayerSets.Count - 1]);
            this.layerSetDeleteButton.IsEnabled = canDel;
            this.layerSetUpButton.IsEnabled = canUp;
            this.layerSetDownButton.IsEnabled = canDown;
            UniformString s = new UniformString();
            var objs = itms.Cast<LayerSet>();
            foreach (LayerSet itm in objs)
            {
                s.Add(itm.Name);
            }
            // The flag is cleared in finally so a throw while setting Text cannot leave name edits
            // blocked.
            try
            {
                this.isNameUpdating = true;
                this.nameTextBox.Text = s.Value;
            }
            finally
            {
                this.isNameUpdating = false;
            }
            // Builds a tri-state value per layer key across the selected sets: true if every set
            // has the layer, false if none has it, null if they differ. For example, with sets
            // {1,2} and {2}, key 2 gives true and key 1 gives null.
            Dictionary<uint, bool?> keys = new Dictionary<uint, bool?>();
            var itmViws = this.layerListBox.Items.Cast<LayerListBox.ItemView>();
            HashSet<uint> layOn = new HashSet<uint>();
            foreach (LayerSet itm in objs)
            {
                layOn.Clear();
                foreach (LayerSetItem itm2 in itm.Items)
                {
                    layOn.Add(itm2.Layer);
                }
                foreach (LayerListBox.ItemView viw in itmViws)
                {
                    var key = viw.Key;
                    var isOn = layOn.Contains(key);
                    if (keys.TryGetValue(key, out var b))
                    {
                        if (isOn != b)
                        {
                            b = null;
                        }
                    } else {
                        b = isOn;
                    }
                    keys[key] = b;
                }
            }
            // With no set selected the dictionary stays empty, so every layer shows unchecked.
            foreach (LayerListBox.ItemView viw in itmViws)
            {
                var key = viw.Key;
                if (keys.TryGetValue(key, out var b))
                {
                }
                else
                {
                    b = false;
                }
                viw.IsChecked = b;
            }
        }
        /// <summary>
        /// Tries names from the format starting at the current count, counting up until no set has
        /// that name. For example, with three sets where the third-count name is taken, the
        /// fourth-count name is used. The new set is appended and selected.
        /// </summary>
        private void layerSetAddButton_Click(object sender, RoutedEventArgs e)
        {
            int cnt = this.LayerSets.Count;
            string nam = null;
            Func<LayerSet,bool> pre = null;
            for (;;) {
                nam = string.Format(
                    SR.Get(SRID.LayerSetNameFormat),
                    cnt);
                var coll0 = this.LayerSets;
                if (pre == null) {
                    // The lambda captures nam itself, so it tests the newest candidate on each
                    // pass.
                    pre = set => nam != set.Name;
                }
                if (coll0.All(pre)) {
                    var itm = new LayerSet(nam);
                    this.LayerSets.Add(itm);
                    this.LayerSetsView.Add(itm);
                    this.SelectLayerSet(this.LayerSets.Count - 1);
                    break;
                }
                ++cnt;
            }
        }
        private void layerSetDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            int selIdx = this.layerSetListBox.SelectedIndex;
            // Removal goes from the highest index down; with sets 1 and 3 selected, 3 goes first
            // and 1 still points at the same set.
            int[] idxs = this.GetSelectedIndexes(true);
            foreach (int idx in idxs) {
                this.LayerSets.RemoveAt(idx);
                this.LayerSetsView.RemoveAt(idx);
            }
            // The old selected index is clamped to the new last item. When the list is now empty
            // this gives -1, which SelectLayerSet ignores.
            selIdx = System.Math.Min(
                selIdx,
                this.layerSetListBox.Items.Count - 1);
            this.SelectLayerSet(selIdx);
        }
        /// <summary>
        /// Moves the selection one step and gathers it into a contiguous block next to its leading
        /// item. Up takes indexes ascending, Down descending, so the first index is the edge item;
        /// the move is refused when that item is already at the top or bottom.
        /// </summary>
        private void layerSetUpDownButton_Click(object sender, RoutedEventArgs e)
        {
            bool isDown = sender == this.layerSetDownButton;
            int dif;
            if (isDown) {
                dif = +1;
            } else {
                dif = -1;
            }
            int[] selIdxs = this.GetSelectedIndexes(isDown);
            int selIdxCnt = selIdxs.Length;
            if (selIdxCnt == 0) {
                return;
            }
            int selIdx = selIdxs[0];
            if (isDown) {
                if (selIdx > this.LayerSets.Count - 1 - 1) {
                    return;
                }
            } else {
                if (selIdx < 1) {
                    return;
                }
            }
            int endIdx = selIdx + dif;
            int toIdx = endIdx;
            int[] svSelIdxs = selIdxs;
            // Each item is removed and reinserted at toIdx, which steps back against the move. Up
            // with [2,4,5] gives targets 1, 2, 3. Down on A B C D E with B and D selected gives A
            // C E B D.
            for (int i = 0; i < svSelIdxs.Length; ++i) {
                int svSelIdx = svSelIdxs[i];
                var itm = this.LayerSets[svSelIdx];
                this.LayerSets.RemoveAt(svSelIdx);
                this.LayerSetsView.RemoveAt(svSelIdx);
                this.LayerSets.Insert(toIdx, itm);
                this.LayerSetsView.Insert(toIdx, itm);
                toIdx -= dif;
            }
            // Removing an item drops it from the selection, so the moved block endIdx, endIdx-dif,
            // … is selected again by item.
            for (int i = 0; i < selIdxCnt; ++i) {
                var itm = this.LayerSets[endIdx - dif * i];
                this.layerSetListBox.SelectedItems.Add(itm);
            }
            this.layerSetListBox.ScrollIntoView(this.LayerSets[endIdx]);
        }
        private void nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isNameUpdating)
            {
                return;
            }
            string nam = this.nameTextBox.Text;
            // An empty box sets every selected name to null rather than to an empty string.
            if (string.IsNullOrEmpty(nam))
            {
                nam = null;
            }
            foreach (LayerSet itm in this.layerSetListBox.SelectedItems)
            {
                itm.Name = nam;
            }
            // Refresh redraws the list, since the name change itself does not update the shown
            // items.
            this.layerSetListBox.Items.Refresh();
        }
        /// <summary>
        /// Applies the checklist to each selected set. Indeterminate keys leave the set unchanged.
        /// Unchecked keys the set holds are removed, and checked keys it lacks are added.
        /// </summary>
        private void layerListBox_Checked(object sender, RoutedEventArgs e)
        {
            foreach (LayerSet lst in this.layerSetListBox.SelectedItems)
            {
                var objs = this.layerListBox.Items.OfType<LayerListBox.ItemView>();
                // In these two queries the names are swapped: svChks holds the indeterminate keys
                // and svUnchks holds the checked ones.
                var svChks = objs.
                    Where(itm => itm.IsChecked == null).
                    Select(itm => itm.Key);
                var svUnchks = objs.
                    Where(itm => itm.IsChecked == true).
                    Select(itm => itm.Key);
                var cls = lst.Items.Select(itm => itm.Layer).Except(svChks).ToArray();
                var unchks = cls.Except(svUnchks).ToArray();
                var chks = svUnchks.Except(cls).ToArray();
                int clsIdx = lst.Items.Count - 1;
                int unchksIdx = unchks.Length - 1;
                // Walks the set's items and the keys to remove from their ends. The walk assumes
                // lst.Items ascends by Layer; unchks keeps that same order because Except keeps
                // source order.
                for (;;) {
                    if (unchksIdx < 0) {
                        break;
                    }
                    uint unchk = unchks[unchksIdx];
                    uint cl = lst.Items[clsIdx].Layer;
                    if (unchk < cl) {
                        --clsIdx;
                        continue;
                    }
                    lst.Items.RemoveAt(clsIdx);
                    --unchksIdx;
                    --clsIdx;
                }
                // Inserts each new key after the last item whose layer is not greater, walking
                // back from the end. This keeps the items ascending as long as chks ascends; a
                // clsIdx of -1 inserts at the front.
                int chksIdx = chks.Length - 1;
                clsIdx = lst.Items.Count - 1;
                for (;;) {
                    if (chksIdx < 0) {
                        break;
                    }
                    uint chk = chks[chksIdx];
                    if (0 <= clsIdx) {
                        uint cl = lst.Items[clsIdx].Layer;
                        if (chk < cl) {
                            --clsIdx;
                            continue;
                        }
                    }
                    var itm = new LayerSetItem(chk);
                    lst.Items.Insert(clsIdx + 1, itm);
                    --chksIdx;
                }
            }
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidationCheckHelper.Validate(this, true))
            {
                return;
            }
            this.EndEditLayerSets(true);
            // A selected index is returned only when exactly one set is selected; zero or several
            // give null.
            if (this.layerSetListBox.SelectedItems.Count != 1) {
                this.SelectedValue = null;
            } else {
                this.SelectedValue = this.layerSetListBox.SelectedIndex;
            }
            foreach (var man in this.model.CommandManagers)
            {
                man.RefreshCommand();
            }
            UIContentsManager.UpdateElementsFromContents(ViewControl.UIContents);
            // Setting DialogResult closes the window, and this_Closed then skips the discard
            // because the result is true.
            this.DialogResult = true;
        }
    }
}
