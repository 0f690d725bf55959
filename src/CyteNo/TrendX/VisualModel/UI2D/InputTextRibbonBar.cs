/*
 * Ribbon bar for the text parameter used when new text elements are input, rather than for
 * selected elements. UpdateState copies the parameter's single-line text and alignment into the
 * controls and skips focused controls. The TextChanged and SelectionChanged handlers write back to
 * the same parameter from CommandSupport2D, with no model edit. The launcher opens a
 * ModelessTextDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;
using TextAlignment = CyteNo.TrendX.VisualModel.Base2D.TextAlignment;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>テキスト要素を入力するリボンバーを表します。</summary>
    public sealed class InputTextRibbonBar : TextRibbonBar
    {
        /// <summary>すべてのプロパティが初期化された新しいインスタンスを生成します。</summary>
        public InputTextRibbonBar()
        {
            this.textTextBox.TextChanged += textTextBox_TextChanged;
            this.alignmentControl
                .SelectionChanged += alignmentControl_SelectionChanged;
            this.dialogLauncher.Click += this_DialogLauncherClick;
            base.DialogLauncherClick += this_DialogLauncherClick;
        }

        void SetText()
        {
            if (this.textTextBox.IsKeyboardFocusWithin)
                return;
            // Multiline text is never shown in the box, but typing in multiline mode still writes
            // MultilineText in the TextChanged handler.
            if (IsMultiline)
                return;

            var support = CommandSupport2D;
            var parameter = support.TextParameter;

            this.textTextBox.Text = parameter.SingleLineText;
        }

        void SetAlignment()
        {
            if (this.alignmentControl.IsKeyboardFocusWithin)
                return;

            var support = CommandSupport2D;
            var parameter = support.TextParameter;
            this.alignmentControl.SelectedValue = parameter.Alignment;
        }

        /// <summary>このインスタンスの状態を更新します。</summary>
        protected override void UpdateState()
        {
            this.SetText();
            this.SetAlignment();
        }

        void textTextBox_TextChanged(
            object sender, TextChangedEventArgs e)
        {
            var support = CommandSupport2D;
            var parameter = support.TextParameter;

            if (IsChangingInternally)
                return;

            // Every change of the box text updates the parameter, and IsMultiline selects which
            // property is written.
            if (IsMultiline)
                parameter.MultilineText = this.textTextBox.Text;
            else
                parameter.SingleLineText = this.textTextBox.Text;
        }

        void alignmentControl_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var support = CommandSupport2D;
            var parameter = support.TextParameter;

            if (IsChangingInternally)
                return;

            // A null selection becomes default(TextAlignment) instead of being skipped as in the
            // edit bar.
            parameter.Alignment =
                this.alignmentControl.SelectedValue.GetValueOrDefault();
        }

        void this_DialogLauncherClick(object sender, EventArgs e)
        {
            var owner = WindowUtility.GetWindowFromVisual(this);
            // Owned by the containing window; ShowDialog returns only after the dialog closes.
            var dialog = new ModelessTextDialog(CommandManager, IsMultiline);
            dialog.Owner = owner;

            dialog.ShowDialog();
        }
    }
}
