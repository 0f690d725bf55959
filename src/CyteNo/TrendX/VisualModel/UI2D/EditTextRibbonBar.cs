/*
 * Ribbon bar that edits the text elements currently selected in the model. UpdateState pulls the
 * selection's text and alignment from CommandSupport2D into the text box and alignment control,
 * and skips any control that has keyboard focus. User input flows the other way: the two handlers
 * pass it to SetText, which applies one SetTextElementOperation to the selections inside a single
 * model edit. The dialog launcher opens a modal TextCreationDialog that receives
 * EnablesFitsAlignmentRect.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base2D;
using TextAlignment = CyteNo.TrendX.VisualModel.Base2D.TextAlignment;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>テキスト要素の文字列と配置を編集するリボンバーを表します。</summary>
    public sealed class EditTextRibbonBar : TextRibbonBar
    {
        /// <summary>
        /// Backing field for EnablesFitsAlignmentRect. It is read only when a dialog is created, so
        /// a change takes effect in the next dialog opened.
        /// </summary>
        bool enablesFitsAlignmentRect;

        /// <summary>すべてのプロパティが初期化された新しいインスタンスを生成します。</summary>
        public EditTextRibbonBar()
        {
            this.textTextBox.InputCompleted += textTextBox_InputCompleted;
            this.alignmentControl.SelectionChanged +=
                alignmentControl_SelectionChanged;
            this.dialogLauncher.Click += this_DialogLauncherClick;
            base.DialogLauncherClick += this_DialogLauncherClick;
        }

        /// <summary>求めた座標を、
        /// 配置の基準となる矩形の内部に収めるか否か
        /// を取得または設定します。</summary>
        /// <value>既定値は、<see langword="false"/>です。</value>
        public bool EnablesFitsAlignmentRect
        {
            get { return enablesFitsAlignmentRect; }
            set { enablesFitsAlignmentRect = value; }
        }

        /// <summary>求めた座標を、
        /// 配置の基準となる矩形の内部に収めるか否か
        /// を取得または設定します。</summary>
        /// <value>既定値は、<see langword="false"/>です。</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("EnablesFitsAlignmentRect")]
        public bool ShowsFitsAlignmentRect
        {
            // Obsolete alias that forwards to EnablesFitsAlignmentRect, so both names share one
            // value.
            get { return EnablesFitsAlignmentRect; }
            set { EnablesFitsAlignmentRect = value; }
        }

        void SetTextBoxText(string value)
        {
            // Returning while the box has focus keeps a state refresh from overwriting unfinished
            // input. In multiline mode the box is never filled from the selection.
            if (textTextBox.IsKeyboardFocusWithin)
                return;
            if (!IsMultiline)
                textTextBox.Text = value;
        }

        void SetAlignment(TextAlignment? value)
        {
            if (this.alignmentControl.IsKeyboardFocusWithin)
                return;
            this.alignmentControl.SelectedValue = value;
        }

        /// <summary>このインスタンスの状態を更新します。</summary>
        protected override void UpdateState()
        {
            var support = CommandSupport2D;
            // The text property read here follows IsMultiline, the same flag SetText passes to the
            // operation.
            var text = IsMultiline ?
                support.SelectedMultilineText.Value :
                support.SelectedSingleLineText.Value;
            var alignment = support.SelectedAlignment.Value;

            SetTextBoxText(text);
            SetAlignment(alignment);
        }

        void SetText(string key, string value,
            TextAlignment? alignment)
        {
            // Begin, then DiscardEdit on failure, then EndEdit in finally. EndEdit runs on every
            // path, so the edit is closed even after DiscardEdit.
            Model.BeginEdit("文字列" + key);
            try
            {
                var setValue = (bool?)null;
                // The first argument is true only when a value is supplied. The text handler
                // passes a null alignment and the alignment handler passes a null value, so each
                // call sets only the part it changes. The third argument is always null here.
                var op = new SetTextElementOperation(
                    value != null, value, setValue, alignment, IsMultiline);
                // The command state is refreshed only when OperateSelections returns true.
                if (Model.OperateSelections(true, op))
                    this.CommandManager.RefreshCommand();
            }
            catch
            {
                Model.DiscardEdit();
                throw;
            }
            finally
            {
                Model.EndEdit();
            }
        }

        void textTextBox_InputCompleted(
            object sender, InputCompleteEventArgs e)
        {
            if (IsChangingInternally)
                return;

            var text = textTextBox.Text;
            // A null or empty box is ignored, so clearing the text never applies an empty string
            // to the selection.
            if (string.IsNullOrEmpty(text))
                return;

            this.SetText("文字列", text, null);
        }

        void alignmentControl_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            if (IsChangingInternally)
                return;

            var value = this.alignmentControl.SelectedValue;
            // A cleared alignment selection is ignored rather than applied.
            if (value == null)
                return;

            this.SetText("文字列", null, value);
        }

        void this_DialogLauncherClick(object sender, EventArgs e)
        {
            var owner = WindowUtility.GetWindowFromVisual(this);
            // The dialog is owned by the window that contains this bar, and ShowDialog returns
            // only after it closes.
            var dialog = new TextCreationDialog(
                CommandManager, EnablesFitsAlignmentRect, IsMultiline);
            dialog.Owner = owner;

            dialog.ShowDialog();
        }
    }
}
