/*
 * Keeps the ribbon's font controls in step with the font of the model's current selections, and
 * applies what the user enters to those selections. UpdateState asks the model for the selection's
 * font through a GetFontElementOperation run by OperateSelections(false, …). It then pushes
 * family, size, style flags and colour into the controls, skipping any control that holds keyboard
 * focus. The input handlers return at once while IsChangingInternally is set; otherwise they drop
 * empty input and pass a single setting to EditFont. EditFont wraps a SetFontElementOperation in a
 * BeginEdit/EndEdit pair on the model.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using FontStyle = CyteNo.TrendX.VisualModel.Base2D.FontStyle;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public sealed class EditFontRibbonBar : FontRibbonBar
    {
        /// <summary>
        /// Family and size are hooked to InputCompleted rather than to value changes, so an edit is
        /// made once per completed input and not on every change.
        /// </summary>
        public EditFontRibbonBar()
            : base(NotationSituations.Sheet)
        {
            this.DialogLauncherClick += this.this_DialogLauncherClick;
            this.familyComboBox.InputCompleted += this.familyComboBox_InputCompleted;
            this.sizeTextBox.InputCompleted += this.sizeTextBox_InputCompleted;
            // Every item in styleStackPanel.Items is cast to CheckBox, so any other kind of item
            // throws InvalidCastException here and in UpdateStyleCheckBox.
            foreach (CheckBox child in this.styleStackPanel.Items)
            {
                child.Click += this.styleCheckBox_Click;
            }
            this.colorComboBox.SelectionChanged += this.colorComboBox_SelectionChanged;
        }

        private void UpdateFamilyComboBox(string familyName)
        {
            // A control that has keyboard focus is left alone so that a state refresh does not
            // overwrite what the user is typing; the other update methods follow the same rule.
            if (this.familyComboBox.IsKeyboardFocusWithin)
            {
                return;
            }
            this.familyComboBox.SelectedFamilyName = familyName;
        }

        private void UpdateSizeTextBox(double? size)
        {
            if (this.sizeTextBox.IsKeyboardFocusWithin)
            {
                return;
            }
            this.sizeTextBox.Value = size;
        }

        /// <summary>
        /// Each check box's Tag holds its FontStyle flag. falseStyle is tested first, so a flag
        /// present in both masks shows unchecked; a flag in neither shows indeterminate (null). For
        /// example, with falseStyle = Bold and trueStyle = Bold | Italic, the Bold box is
        /// unchecked, the Italic box is checked and any other box is null.
        /// </summary>
        private void UpdateStyleCheckBox(FontStyle falseStyle, FontStyle trueStyle)
        {
            foreach (CheckBox checkBox in this.styleStackPanel.Items)
            {
                if (checkBox.IsKeyboardFocusWithin)
                {
                    continue;
                }
                FontStyle flag = (FontStyle)checkBox.Tag;
                if ((falseStyle & flag) != 0)
                {
                    checkBox.IsChecked = false;
                }
                else if ((trueStyle & flag) != 0)
                {
                    checkBox.IsChecked = true;
                }
                else
                {
                    checkBox.IsChecked = null;
                }
            }
        }

        private void UpdateColorComboBox(uint? penColor)
        {
            if (this.colorComboBox.IsKeyboardFocusWithin)
            {
                return;
            }
            this.colorComboBox.SelectedValue = penColor;
        }

        protected override void UpdateState()
        {
            string familyName;
            double? size;
            FontStyle falseStyle;
            FontStyle trueStyle;
            uint? penColor;
            // When OperateSelections returns false, every value is cleared. Both style masks are
            // then 0, so every style check box becomes indeterminate.
            GetFontElementOperation operation = new GetFontElementOperation(this.Model, true);
            if (!this.Model.OperateSelections(false, operation))
            {
                familyName = null;
                size = null;
                falseStyle = 0;
                trueStyle = 0;
                penColor = null;
            }
            else
            {
                familyName = operation.FamilyName.Value;
                size = operation.Size.Value;
                falseStyle = operation.FalseStyle;
                trueStyle = operation.TrueStyle;
                penColor = operation.PenColor.Value;
            }
            this.UpdateFamilyComboBox(familyName);
            this.UpdateSizeTextBox(size);
            this.UpdateStyleCheckBox(falseStyle, trueStyle);
            this.UpdateColorComboBox(penColor);
        }

        private void this_DialogLauncherClick(object sender, EventArgs e)
        {
            EditFontDialog dialog = new EditFontDialog(this.Model, this.CommandManager);
            dialog.Owner = WindowUtility.GetWindowFromVisual(this);
            dialog.ShowDialog();
        }

        /// <summary>
        /// A null argument means the setting is left out of the edit: familyName != null is passed
        /// as its own flag, and null style masks become 0. DiscardEdit runs only when the operation
        /// throws, and the exception is rethrown. EndEdit runs in every case, including after
        /// DiscardEdit. RefreshCommand runs only when OperateSelections reports true.
        /// </summary>
        private void EditFont(
            string description, string familyName, double? size, FontStyle? falseStyle, FontStyle? trueStyle, uint? penColor)
        {
            this.Model.BeginEdit("文字設定(" + description);
            try
            {
                try
                {
                    if (this.Model.OperateSelections(true, new SetFontElementOperation(this.Model, true, familyName != null, familyName, size, falseStyle ?? 0, trueStyle ?? 0, null, null, null, null, penColor)))
                    {
                        this.CommandManager.RefreshCommand();
                    }
                }
                catch
                {
                    this.Model.DiscardEdit();
                    throw;
                }
            }
            finally
            {
                this.Model.EndEdit();
            }
        }

        private void familyComboBox_InputCompleted(object sender, InputCompleteEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            string name = this.familyComboBox.SelectedFamilyName;
            // A null or empty family name makes no edit.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            this.EditFont("フォントの変更", name, null, null, null, null);
        }

        private void sizeTextBox_InputCompleted(object sender, InputCompleteEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            double? size = this.sizeTextBox.Value;
            if (size == null)
            {
                return;
            }
            this.EditFont("フォントの大きさの変更", null, size.Value, null, null, null);
        }

        private void styleCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            CheckBox checkBox = (CheckBox)sender;
            FontStyle flag = (FontStyle)checkBox.Tag;
            bool? isChecked = checkBox.IsChecked;
            // The box's flag is always sent as falseStyle, and trueStyle is either that flag or 0.
            // Checking Italic sends (Italic, Italic), and unchecking it sends (Italic, 0).
            // isChecked.Value throws if the box is indeterminate when clicked.
            FontStyle trueStyle = isChecked.Value ? flag : (FontStyle)0;
            this.EditFont("フォントのスタイルの変更", null, null, flag, trueStyle, null);
        }

        private void colorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            uint? penColor = this.colorComboBox.SelectedValue;
            // Clearing the colour selection makes no edit.
            if (penColor == null)
            {
                return;
            }
            this.EditFont("フォントの色の変更", null, null, null, null, penColor);
        }
    }
}
