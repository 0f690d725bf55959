/*
 * Implements an editing panel for a text parameter that shows the current selection's text and
 * writes user edits back to the model. UpdateState reloads the box from the multiline or
 * single-line selected text, depending on the mode, unless the box holds keyboard focus. Finished
 * input, or Shift+Return in multiline mode, routes through ApplyText, which wraps a
 * SetTextElementOperation on the selections in one model edit. The detail button opens a modal
 * dialog owned by the panel's window. A value converter shows an unsigned number as its successor.
 */
using System;
using System.Windows;
using System.Windows.Input;

using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public sealed class EditTextParameterUI : TextParameterUI
    {
        public EditTextParameterUI(CommandManager commandManager, bool isMultiline)
            : base(commandManager, isMultiline)
        {
            // In single-line mode the multiline-only element is collapsed.
            if (!IsMultiline)
                multilineElement.Visibility = Visibility.Collapsed;

            ((UIElement)textTextBox).PreviewKeyDown += textTextBox_PreviewKeyDown;
            textTextBox.InputCompleted += textTextBox_InputCompleted;
            detailButton.Click += detailButton_Click;
        }

        private void SetText(string text)
        {
            // Skipping the update while focus is inside the box keeps a selection refresh from
            // overwriting text the user is typing.
            if (textTextBox.IsKeyboardFocusWithin)
                return;

            textTextBox.Text = text;
        }

        protected override void UpdateState()
        {
            base.UpdateState();

            CommandSupport2D commandSupport2D = CommandSupport2D;
            string text = (this.IsMultiline ? commandSupport2D.SelectedMultilineText : commandSupport2D.SelectedSingleLineText).Value;
            this.SetText(text);
        }

        private void ApplyText()
        {
            string text = textTextBox.Text;
            // Null or empty text is ignored, so no edit is opened.
            if (string.IsNullOrEmpty(text))
                return;

            this.Model.BeginEdit(Properties.Resources.EmptyTextElementName);
            try
            {
                // On an exception the edit is discarded and the exception rethrown. EndEdit still
                // runs on every path, including the early return when OperateSelections reports
                // false, which skips the command refresh.
                try
                {
                    SetTextElementOperation operation;
                    operation = new SetTextElementOperation(true, text, null, null, this.IsMultiline);
                    if (!this.Model.OperateSelections(true, operation))
                        return;

                    this.CommandManager.RefreshCommand();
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

        void textTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;

            if (key != Key.Return)
                return;

            if (!IsMultiline)
                return;

            // Only Shift+Return applies the text; marking it handled stops the key from reaching
            // the box. Plain Return is left to the text box.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                this.ApplyText();
                e.Handled = true;
            }
        }

        void textTextBox_InputCompleted(object sender, InputCompleteEventArgs e)
        {
            this.ApplyText();
        }

        void detailButton_Click(object sender, RoutedEventArgs e)
        {
            TextCreationDialog textEditDetail = new TextCreationDialog(this.CommandManager, true, this.IsMultiline);
            textEditDetail.Owner = global::CyteNo.TrendX.Framework.WindowUtility.GetWindowFromVisual(this);
            textEditDetail.ShowDialog();
        }
    }

    internal sealed class KeyConverter : System.Windows.Data.IValueConverter
    {

        public static readonly KeyConverter NormalConverter;

        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            // The value must be a boxed uint, or the cast throws.
            uint x = (uint)value;

            if (targetType != typeof(string))
                return null;

            // The display is one-based: for example, 0 becomes "1".
            x++;
            return x.ToString();
        }

        object System.Windows.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotSupportedException();
        }

        static KeyConverter()
        {
            NormalConverter = new KeyConverter();
        }
    }
}
