/*
 * Panel that edits the pending text parameter through a data binding rather than through event
 * handlers. Its detail button opens a ModelessTextDialog over the containing window.
 */
using System.Windows;
using System.Windows.Data;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>テキスト要素の入力情報を入力するユーザーインターフェイスを提供します。</summary>
    public sealed class InputTextParameterUI : TextParameterUI
    {
        /// <summary>すべてのプロパティが初期化された新しいインスタンスを生成します。</summary>
        public InputTextParameterUI(
            CommandManager commandManager, bool isMultiline)
            : base(commandManager, isMultiline)
        {
            this.detailLabel.Visibility = Visibility.Collapsed;

            Loaded += this_Loaded;
            this.detailButton.Click += detailButton_Click;
        }

        void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The binding is built on Loaded, after the base class's Loaded handler has set the
            // box height and AcceptsReturn. The property path follows IsMultiline.
            var property = IsMultiline ? "MultilineText" : "SingleLineText";
            var binding = new Binding(property);
            // PropertyChanged pushes every keystroke to the parameter instead of waiting for the
            // box to lose focus.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            this.textTextBox.SetBinding(
                System.Windows.Controls.TextBox.TextProperty, binding);

            var support = CommandSupport2D;
            var textParameter = support.TextParameter;
            // Setting DataContext after the binding resolves it against the TextParameter from
            // CommandSupport2D.
            DataContext = textParameter;
        }

        void detailButton_Click(object sender, RoutedEventArgs e)
        {
            var owner = CyteNo.TrendX.Framework.WindowUtility.
                GetWindowFromVisual(this);
            var dialog = new ModelessTextDialog(this.CommandManager, IsMultiline);
            dialog.Owner = owner;

            // ShowDialog blocks until the dialog is closed.
            dialog.ShowDialog();
        }
    }
}
