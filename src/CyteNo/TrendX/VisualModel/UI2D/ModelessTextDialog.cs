/*
 * Shows the text-entry dialog against the shared 2D text command settings. When the window loads,
 * it fills the controls from a Text2DCommandParameter. When OK is pressed and validation passes,
 * it writes the values back to that same object and sets DialogResult. Single-line and multiline
 * text and input methods are stored in separate fields, so each mode keeps its own last values.
 * The base class's layout handler runs before this one, because it was attached to Loaded first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using TextAlignment = CyteNo.TrendX.VisualModel.Base2D.TextAlignment;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// Representa el diálogo para ingresar texto.
    /// </summary>
    internal sealed class ModelessTextDialog : TextDialog
    {

        /// <summary>
        /// Each read fetches the CommandSupport2D from the command manager again and casts its
        /// TextParameter. Load and OK therefore both work on whatever object is current at that
        /// moment.
        /// </summary>
        private Text2DCommandParameter Parameter
        {
            get
            {
                CommandSupport2D support = this.CommandManager.GetSupport<CommandSupport2D>();
                return ((Text2DCommandParameter)(support.TextParameter));
            }
        }

        public ModelessTextDialog(CommandManager commandManager, bool isMultiline = false) : 
                base(commandManager, isMultiline)
        {
            // This is set in the constructor because the base Loaded handler reads the flag only
            // once, to collapse the fit-to-rectangle check box and shrink the window height.
            this.FitsAlignmentRectIsEnabled = false;
            this.Loaded += this_Loaded;
            this.okButton.Click += this.okButton_Click;
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            Text2DCommandParameter textParameter = this.Parameter;
            if (this.IsMultiline)
            {
                this.inputTextBox.Text = textParameter.MultilineText;
            }
            else
            {
                this.inputTextBox.Text = textParameter.SingleLineText;
            }
            // Each alignment radio button carries its TextAlignment in Tag. The first button whose
            // value matches is checked; if none matches, no button is checked.
            foreach (RadioButton radioButton in this.alignmentPanel.Children)
            {
                if (((TextAlignment)radioButton.Tag) == textParameter.Alignment)
                {
                    radioButton.IsChecked = true;
                    break;
                }
            }
            // The input method is selected the same way as alignment, but from the mode-specific
            // field.
            TextInputMethod method = (this.IsMultiline ? textParameter.MultilineInputMethod : textParameter.SingleLineInputMethod);
            foreach (RadioButton button in this.inputMethodPanel.Children)
            {
                if (((TextInputMethod)button.Tag) == method)
                {
                    button.IsChecked = true;
                    break;
                }
            }
            // The stored angle is copied into the control as is. On OK, an empty control value is
            // written back as 0.0.
            this.textAngleNotationTextBox.Value = textParameter.TextAngle;
        }

        private void okButton_Click(object sender, RoutedEventArgs args)
        {
            // If validation fails, the method returns before anything is written, so the parameter
            // keeps its earlier values and DialogResult is not set.
            if (!ValidationCheckHelper.Validate(this, true))
            {
                return;
            }
            Text2DCommandParameter parameter = this.Parameter;
            if (this.IsMultiline)
            {
                parameter.MultilineText = this.inputTextBox.Text;
            }
            else
            {
                parameter.SingleLineText = this.inputTextBox.Text;
            }
            // If no alignment button is checked, the stored alignment is left unchanged. The same
            // applies to the input method loop below.
            foreach (RadioButton alignmentButton in this.alignmentPanel.Children)
            {
                if (alignmentButton.IsChecked == true)
                {
                    parameter.Alignment = (TextAlignment)alignmentButton.Tag;
                    break;
                }
            }
            foreach (RadioButton button in this.inputMethodPanel.Children)
            {
                if (button.IsChecked == true)
                {
                    TextInputMethod tag = (TextInputMethod)button.Tag;
                    if (this.IsMultiline)
                    {
                        parameter.MultilineInputMethod = tag;
                    }
                    else
                    {
                        parameter.SingleLineInputMethod = tag;
                    }
                    break;
                }
            }
            parameter.TextAngle = this.textAngleNotationTextBox.Value ?? 0.0;
            base.DialogResult = true;
        }
    }

}
