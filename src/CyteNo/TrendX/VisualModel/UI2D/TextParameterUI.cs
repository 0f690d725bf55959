/*
 * Base panel for text parameter input. It keeps the CommandManager and multiline flag given at
 * construction and exposes the model and CommandSupport2D through them. On Loaded it sizes the
 * text box and sets AcceptsReturn according to the flag. In single-line mode it selects all text
 * whenever the box gains keyboard focus.
 */
using System.Windows;
using System.Windows.Input;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>テキスト要素の入力情報を入力するユーザーインターフェイスを提供します。</summary>
    public abstract partial class TextParameterUI : CommandParameterUI
    {
        readonly CommandManager commandManager;
        readonly bool isMultiline;

        internal TextParameterUI(
            CommandManager commandManager, bool isMultiline)
        {
            InitializeComponent();

            this.commandManager = commandManager;
            this.isMultiline = isMultiline;

            Loaded += this_Loaded;
            this.textTextBox.GotKeyboardFocus +=
                textTextBox_GotKeyboardFocus;
        }

        internal CommandManager CommandManager
        {
            get { return commandManager; }
        }
        internal Base2D.CommandSupport2D CommandSupport2D
        {
            // Looked up from the CommandManager on every access rather than cached.
            get { return CommandManager.GetSupport<
                CyteNo.TrendX.VisualModel.Base2D.CommandSupport2D>(); }
        }
        internal Model Model
        {
            get { return CommandManager.Model; }
        }

        internal bool IsMultiline
        {
            get { return isMultiline; }
        }

        void this_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsMultiline)
            {
                // Multiline mode uses a taller box that takes Enter as a newline. Single-line mode
                // uses a shorter box with AcceptsReturn off.
                this.textTextBox.Height = 100;
                this.textTextBox.AcceptsReturn = true;
            }
            else
            {
                this.textTextBox.Height = 60;
                this.textTextBox.AcceptsReturn = false;
            }
        }

        void textTextBox_GotKeyboardFocus(
            object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting all on focus lets new typing replace the whole single-line text.
            if (!IsMultiline)
                this.textTextBox.SelectAll();
        }
    }
}
