/*
 * Provides a ribbon bar that edits the table elements currently selected in the model's main
 * block. UpdateContents registers a selection watcher, and UpdateState uses its change flag to
 * recompute the bar's enabled state and the alignment shown. A new alignment choice is applied to
 * every selected table inside one model edit. The attribute dialog works on a clone of the first
 * selected table, shown in world coordinates and converted back before it replaces the original.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>
    /// Table2DElement の属性編集用リボンバーです。
    /// </summary>
    public partial class EditTable2DRibbonBar: Command2DRibbonBar {
        /// <summary>
        /// EditTable2DRibbonBar のインスタンスを初期化します。
        /// </summary>
        public EditTable2DRibbonBar() {
            InitializeComponent();
            DialogLauncherClick += this._DialogLauncher_Click;
            AttributesButton.Click += this._EditButton_Click;
            AlignmentSelector.SelectionChanged += this._AlignmentControl_SelectionChanged;
        }

        /// <summary>
        /// Stays null until UpdateContents runs; UpdateState reads it without a null check, so
        /// UpdateContents must run first.
        /// </summary>
        private SelectionWatcher _watcher = null;

        /// <summary>
        /// Lazy sequence: every enumeration walks the model again, and each match is cloned because
        /// SeekNext keeps advancing the same iterator.
        /// </summary>
        protected IEnumerable<ElementIterator> GetTargetElementIterators() {
            var etor = new ElementIterator(Model.ElementBlocks.Main);
            etor.Filter = ElementIteratorFilter.SelectedOnly | ElementIteratorFilter.Table2D;
            while(etor.SeekNext()) {
                if(etor.Element as Table2DElement != null) {
                    yield return etor.Clone();
                }
            }
        }

        protected override void UpdateState() {
            base.UpdateState();
            // The flag is cleared before recomputing, so the tables are scanned again only after
            // the next selection change.
            if(_watcher.IsChanged) {
                _watcher.IsChanged = false;
                var etors = GetTargetElementIterators();
                int count = 0;
                var alignment = new UniformValue<Alignment>();
                foreach(var etor in etors) {
                    ++count;
                    var elem = (Table2DElement)etor.Element;
                    alignment.Add(elem.Alignment);
                }
                // With two selected tables, for example, the bar is enabled but the attributes
                // button is disabled, since the dialog edits a single table.
                IsEnabled = count > 0;
                AttributesButton.IsEnabled = count == 1;
                // Shows the shared alignment when the collected values agree; otherwise the
                // selector is cleared.
                if(alignment.IsSingular) {
                    AlignmentSelector.SelectedValue = alignment.Value;
                }
                else {
                    AlignmentSelector.SelectedValue = null;
                }
            }

        }

        /// <summary>
        /// リボンバーの表示並びを更新します。
        /// </summary>
        protected override void UpdateContents() {
            base.UpdateContents();
            // Replaces any earlier watcher so only one stays registered, and starts it flagged so
            // the first UpdateState refreshes the controls.
            if(_watcher != null) {
                Model.RemoveSelectionWatcher(_watcher);
            }
            _watcher = new SelectionWatcher(false);
            _watcher.IsChanged = true;
            Model.AddSelectionWatcher(_watcher);
        }

        private void _EditButton_Click(object sender, RoutedEventArgs e) {
            this._ShowAttributeDialog();
        }

        private void _DialogLauncher_Click(object sender, EventArgs e) {
            this._ShowAttributeDialog();
        }

        private void _AlignmentControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Skips changes flagged as internal, so only a user's choice starts an edit.
            if(this.IsChangingInternally) {
                return;
            }
            else {
                // A cleared selector, as after a mixed selection, has no alignment to apply.
                if(!this.AlignmentSelector.SelectedValue.HasValue) {
                    return;
                }
                var etors = this.GetTargetElementIterators();
                this.Model.BeginEdit("Table2D Alignment");
                try {
                    // Selection marks are erased before the change and redrawn in the finally
                    // block, even when an exception is rethrown.
                    this.Model.EraseSelections(true);
                    var changed = false;
                    foreach(ElementIterator etor in etors) {
                        var editElem = (Table2DElement)etor.Element;
                        // Only tables whose alignment differs are operated on; if none differ, the
                        // edit is discarded before EndEdit closes it.
                        if(editElem.Alignment != this.AlignmentSelector.SelectedValue.Value) {
                            etor.BeginOperate();
                            try {
                                editElem.Alignment = this.AlignmentSelector.SelectedValue.Value;
                                changed = true;
                            }
                            finally {
                                etor.EndOperate(true);
                            }
                        }
                    }
                    if(!changed) {
                        this.Model.DiscardEdit();
                    }
                }
                catch {
                    this.Model.DiscardEdit();
                    throw;
                }
                finally {
                    this.Model.DrawSelections(true);
                    this.CommandManager.RefreshCommand();
                    this.Model.EndEdit();
                }
            }
        }

        /// <summary>
        /// Only the first selected table is edited, even when more are selected.
        /// </summary>
        private void _ShowAttributeDialog() {
            var etors = this.GetTargetElementIterators();
            var enumerator = etors.GetEnumerator();
            if(!enumerator.MoveNext()) {
                return;
            }
            var etor = enumerator.Current;
            // Works on a clone, so cancelling the dialog leaves the model's element untouched.
            var editElem = (Table2DElement)etor.Element.Clone();
            var index = etor.GetFigureKey();
            CoordinateSystem2D? wcs = null;
            if(index.HasValue) {
                wcs = this.Model.FigureMap[index.Value].CoordinateSystem;
            }
            if(wcs.HasValue) {
                // The dialog sees world coordinates; if the figure's system were, say, a shift of
                // 10 along X, a local point (0,0) would appear as (10,0).
                editElem.Operate(new Transform2DElementOperation(wcs.Value.LocalToWorldMatrix, true), null);
            }
            var dialog = new Table2DAttributeDialog(editElem, this.Model);
            dialog.Owner = WindowUtility.GetWindowFromVisual(this);
            if(dialog.ShowDialog() != true) {
                return;
            }
            if(wcs.HasValue) {
                // The inverse matrix returns the edited clone to the figure's local coordinates,
                // so (10,0) maps back to (0,0) before the clone is stored.
                editElem.Operate(new Transform2DElementOperation(wcs.Value.WorldToLocalMatrix, true), null);
            }
            this.Model.BeginEdit("Table2D Attributes");
            try {
                this.Model.EraseSelections(true);
                etor.BeginOperate();
                try {
                    // Replaces the model's element with the edited clone inside the
                    // BeginOperate/EndOperate pair.
                    etor.Element = editElem;
                }
                finally {
                    etor.EndOperate(true);
                }
            }
            catch {
                this.Model.DiscardEdit();
                throw;
            }
            finally {
                this.Model.DrawSelections(true);
                this.CommandManager.RefreshCommand();
                this.Model.EndEdit();
            }
        }
    }
}
