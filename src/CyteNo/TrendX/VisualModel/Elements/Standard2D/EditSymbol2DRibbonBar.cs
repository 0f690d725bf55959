/*
 * Ribbon bar that edits the symbol-related properties of the selected, editable Symbol2DElements
 * in the main element block. UpdateState reads the current selection and pushes its key, pen-color
 * flag, scale and angle into the field and controls. Each control handler then calls ExecuteChange
 * with exactly one non-null argument, and only that property is written to every matching element
 * inside one named edit. Changing the key also rebuilds each element's children from the model's
 * SymbolMap.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>記号(2D規格エレメント編集用)リボンバー。</summary>
    public sealed class EditSymbol2DRibbonBar : Symbol2DRibbonBar {
        #region Field

        /// <summary>
        /// Symbol key taken from the selection in UpdateState. It is passed to the symbol dialog as
        /// its preselection, then replaced by the key the user picks.
        /// </summary>
        private uint? key;

        #endregion

        #region constructor

        /// <summary>コンストラクタ。</summary>
        public EditSymbol2DRibbonBar() {
            // The button and toggle apply their change on click. The two value boxes apply theirs
            // only on InputCompleted, so a partly typed number starts no edit.
            this.ActionButton.Click += this.symbolButton_Click;
            this.ToggleSwitch.Click += this.penColorIsEnabledButton_Click;
            this.PrimaryValueBox.InputCompleted += this.scaleTextBox_InputCompleted;
            this.SecondaryValueBox.InputCompleted += this.angleTextBox_InputCompleted;
        }

        #endregion

        #region UpdateState

        /// <summary>状態を更新する。</summary>
        protected override void UpdateState() {
            base.UpdateState();
            // Scale and angle are gathered with their own comparers instead of default double
            // equality, so values that differ only slightly can still count as the same.
            var scaleRealComparer = new ObviousRealEqualityComparer();
            var angleComparer = new ObviousAngleEqualityComparer();
            var key = new UniformValue<uint>();
            var penColorIsEnabled = new UniformValue<bool>();
            var scale = new UniformValue<double>(scaleRealComparer);
            var angle = new UniformValue<double>(angleComparer);
            // Uses the same filter as ExecuteChange, so the displayed values come from exactly the
            // elements an edit would change. Elements that are not Symbol2DElement are skipped.
            var iterator = new ElementIterator(this.Model.ElementBlocks.Main) { Filter = ElementIteratorFilter.Group | ElementIteratorFilter.Selected | ElementIteratorFilter.Editable, };
            while (iterator.SeekNext()) {
                var element = iterator.Element as Symbol2DElement;
                if (element == null) continue;
                key.Add(element.Key);
                penColorIsEnabled.Add(element.PenColorIsEnabled);
                scale.Add(element.Scale);
                angle.Add(element.Angle);
            }
            this.key = key.Value;
            // A control that holds keyboard focus is left alone, so refreshing the state does not
            // overwrite what the user is entering.
            if (this.ToggleSwitch.IsKeyboardFocusWithin == false) this.ToggleSwitch.IsChecked = penColorIsEnabled.Value;
            if (this.PrimaryValueBox.IsKeyboardFocusWithin == false) this.PrimaryValueBox.Value = scale.Value;
            if (this.SecondaryValueBox.IsKeyboardFocusWithin == false) this.SecondaryValueBox.Value = angle.Value;
        }
        #endregion

        #region その他

        /// <summary>
        /// A null argument means "leave that property unchanged". Every handler passes one value
        /// and nulls for the rest, so only one property changes per edit.
        /// </summary>
        private void ExecuteChange(string editName, uint? eleKey,bool? penColorIsEnabled, double? scale, double? angle) {
            // Checked before BeginEdit, so a selection with uneditable elements only sets an error
            // message and opens no edit.
            if (this.Model.HasUneditableSelections()) {
                this.CommandManager.StandardErrorMessage = StandardCommandErrorMessage.ElementSelected;
                return;
            }
            var isSucceeded = false;
            this.Model.BeginEdit(Properties.Resources.EditCommandElementPropertyName + editName);
            try {
                // Selections are erased before the update and redrawn in the finally block, so the
                // drawn selection always matches the changed elements.
                this.Model.EraseSelections(true);
                this.Model.BeginUpdate();
                var iterator = new ElementIterator(this.Model.ElementBlocks.Main) { Filter = ElementIteratorFilter.Group | ElementIteratorFilter.Selected | ElementIteratorFilter.Editable, };
                while (iterator.SeekNext()) {
                    var element = iterator.Element as Symbol2DElement;
                    if (element == null) continue;
                    // Property writes sit between BeginOperate and EndOperate(true). The children
                    // are replaced only after EndOperate.
                    iterator.BeginOperate();
                    if (eleKey != null) element.Key = eleKey.Value;
                    if (penColorIsEnabled != null) element.PenColorIsEnabled = penColorIsEnabled.Value;
                    if (scale != null) element.Scale = scale.Value;
                    if (angle != null) element.Angle = angle.Value;
                    iterator.EndOperate(true);
                    // With a new key, the old children are removed and copies of that key's
                    // elements from SymbolMap are added as children. The element is then selected
                    // again.
                    if (eleKey != null) {
                        iterator.RemoveChildren();
                        this.Model.SymbolMap.CopyElements(eleKey.Value, iterator, ElementRelationship.Children);
                        iterator.Select(true);
                    }
                }
                // Set only after the loop completes. If an exception escapes, the finally block
                // discards the edit before closing it.
                isSucceeded = true;
            }
            finally {
                if (isSucceeded == false) this.Model.DiscardEdit();
                // These run whether the edit succeeded or not, so the update and edit pairs opened
                // above are always closed.
                this.Model.EndUpdate();
                this.Model.DrawSelections(true);
                this.CommandManager.RefreshCommand();
                this.Model.EndEdit();
            }
        }
        #endregion

        #region イベントハンドラ

        private void symbolButton_Click(object sender, RoutedEventArgs e) {
            uint? selectedKey;
            var symbolDialog = new SymbolMapDialog(this.Model, true) { Owner = WindowUtility.GetWindowFromVisual(this.ViewControl), SelectedKey = this.key, };
            bool? result = symbolDialog.ShowDialog();
            // A cancelled dialog (result null or false) or an empty selection returns before the
            // field or any element changes.
            if (result == null || result.Value == false) return;
            selectedKey = symbolDialog.SelectedKey;
            if (selectedKey == null) return;
            this.key = symbolDialog.SelectedKey;
            ExecuteChange(Properties.Resources.EditSymbolCommandName, this.key, null, null, null);
        }

        private void penColorIsEnabledButton_Click(object sender, RoutedEventArgs e) {
            bool? penColorIsEnabled;
            // Returns while IsChangingInternally is true. This stops the toggle's indeterminate
            // (null) state from being applied.
            if (this.IsChangingInternally) return;
            penColorIsEnabled = this.ToggleSwitch.IsChecked;
            if (penColorIsEnabled == null) return;
            ExecuteChange(Properties.Resources.EditSymbolPenColorIsEnabledCommandName, null, penColorIsEnabled, null, null);
        }

        private void scaleTextBox_InputCompleted(object sender, InputCompleteEventArgs e) {
            double? scale;
            if (this.IsChangingInternally) return;
            scale = this.PrimaryValueBox.Value;
            if (scale == null) return;
            ExecuteChange(Properties.Resources.EditSymbolScaleCommandName, null, null, scale, null);
        }

        private void angleTextBox_InputCompleted(object sender, InputCompleteEventArgs e) {
            double? angle;
            if (this.IsChangingInternally) return;
            angle = this.SecondaryValueBox.Value;
            if (angle == null) return;
            ExecuteChange(Properties.Resources.EditSymbolAngleCommandName, null, null, null, angle);
        }
        #endregion
    }
}
