/*
 * Font editing dialog that reads the combined font settings of the model's current selection into
 * its controls and, on OK, writes the edited values back to the selection inside one edit. The
 * constructor runs a read operation over the selections and fills the family, size, style check
 * boxes, stretch, spacing, line spacing, orientation and pen color. The OK handler validates,
 * gathers the controls into a write operation and applies it between BeginEdit and EndEdit. Style
 * flags travel as two FontStyle masks, and the two directions fill those masks differently.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;
using FontStyle = CyteNo.TrendX.VisualModel.Base2D.FontStyle;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// フォント編集画面です。
    /// </summary>
    public sealed class EditFontDialog : FontDialog
    {
        #region コンストラクタ

        /// <summary>
        /// フォント編集画面の新しいインスタンスを作成します。
        /// </summary>
        /// <param name="model">モデル。</param>
        /// <param name="commandManager">モデルに対するコマンドを発行するコマンドマネージャ。</param>
        public EditFontDialog(Model model, CommandManager commandManager)
            : base(model, Data.NotationManager.NotationSituations.Sheet)
        {
            // Must be stored before Model is read below, because the Model property goes through
            // the command manager, so the model used here is the command manager's, not the model
            // argument passed to the base.
            this.commandManager = commandManager;

            // These defaults stay in place when the read operation fails, so the controls show
            // empty values and every style box becomes indeterminate, since its flag is in neither
            // mask.
            string selectedFamilyName = null;
            double? selectedSize = null;
            FontStyle falseStyle = 0;
            FontStyle trueStyle = 0;
            double? stretch = null, spacing = null, lineSpacing = null, orientation = null;
            uint? penColor = null;

            var ope = new GetFontElementOperation(Model, true);
            // The gathered values are copied only when OperateSelections reports success.
            if (Model.OperateSelections(false, ope))
            {
                selectedFamilyName = ope.FamilyName.Value;
                selectedSize = ope.Size.Value;
                falseStyle = ope.FalseStyle;
                trueStyle = ope.TrueStyle;
                stretch = ope.Stretch.Value;
                spacing = ope.Spacing.Value;
                lineSpacing = ope.LineSpacing.Value;
                orientation = ope.Orientation.Value;
                penColor = ope.PenColor.Value;
                // The line spacing box is enabled unless the read result for line spacing is
                // marked as none.
                EnablesLineSpacing = ! ope.LineSpacing.IsNone;
            }

            this.familyComboBox.SelectedFamilyName = selectedFamilyName;
            this.sizeBox.Value = selectedSize;
            foreach (var item in this.StyleCheckBoxes)
            {
                // Tag must hold a FontStyle flag or the cast throws. For example, with Bold only
                // in falseStyle the box is unchecked, only in trueStyle it is checked, and in both
                // or neither it is indeterminate.
                var flag = (FontStyle)item.Tag;
                if ((falseStyle & flag) != 0 && (trueStyle & flag) == 0)
                    item.IsChecked = false;
                else if ((falseStyle & flag) == 0 && (trueStyle & flag) != 0)
                    item.IsChecked = true;
                else
                    item.IsChecked = null;
            }

            stretchBox.Value = stretch;
            spacingBox.Value = spacing;
            lineSpacingBox.Value = lineSpacing;
            orientationBox.Value = orientation;
            // When no pen color is known, the combo box keeps whatever selection it already had.
            if (penColor.HasValue)
                this.penColorComboBox.SelectedValue = penColor.Value;

            this.okButton.Click += okButton_Click;
        }

        #endregion

        private readonly CommandManager commandManager;

        #region プロパティ

        /// <summary>
        /// コマンドマネージャを取得します。
        /// </summary>
        private CommandManager CommandManager
        {
            get { return this.commandManager; }
        }

        /// <summary>
        /// モデルを取得します。
        /// </summary>
        private Model Model
        {
            get { return this.CommandManager.Model; }
        }

        #endregion

        #region OKボタンクリック

        /// <summary>
        /// OKボタンクリック時に呼び出されます。
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs args)
        {
            // On failed validation the dialog stays open and nothing is applied.
            if (! ValidationCheckHelper.Validate(this, true))
                return;

            string name = null;
            double? size = null;
            FontStyle falseStyle = 0, trueStyle = 0;
            double? stretch, spacing, lineSpacing, orientation;
            uint? penColor;
            {
                // An empty family name is treated as no choice, and the boolean passed with it to
                // the operation reports whether a family was chosen.
                if (!string.IsNullOrEmpty(familyComboBox.SelectedFamilyName))
                    name = familyComboBox.SelectedFamilyName;

                size = sizeBox.Value;

                foreach (var item in this.StyleCheckBoxes)
                {
                    var flag = (FontStyle)item.Tag;
                    // A checked box adds its flag to both masks, an unchecked box adds it to
                    // falseStyle only, and an indeterminate box adds it to neither.
                    if (item.IsChecked.HasValue)
                    {
                        falseStyle |= flag;
                        if (item.IsChecked.Value)
                            trueStyle |= flag;
                    }
                }

                stretch = stretchBox.Value;
                spacing = spacingBox.Value;
                lineSpacing = this.lineSpacingBox.Value;
                orientation = this.orientationBox.Value;
                penColor = this.penColorComboBox.SelectedValue;
            }

            // The dialog title is used as the name of the edit.
            Model.BeginEdit(Title);

            try
            {
                var ope = new SetFontElementOperation(Model, true,
                    name != null, name,
                    size,
                    falseStyle, trueStyle,
                    stretch, spacing, lineSpacing, orientation, penColor);
                // The commands are refreshed only when the operation reports that it acted on the
                // selection.
                if (Model.OperateSelections(true, ope))
                    CommandManager.RefreshCommand();
            }
            catch
            {
                // On an exception the edit is discarded and the exception rethrown, and EndEdit in
                // the finally block still runs after DiscardEdit.
                Model.DiscardEdit();
                throw;
            }
            finally
            {
                Model.EndEdit();
            }

            // Reached only when no exception occurred, so the dialog closes with a true result
            // only after the edit has been applied.
            this.DialogResult = true;
        }

        #endregion
    }
}
