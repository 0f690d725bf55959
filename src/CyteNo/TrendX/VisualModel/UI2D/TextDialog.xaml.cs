/*
 * Base window for the text-entry dialogs. It holds the command manager and the single-line or
 * multiline mode, and it links the window to the model's notation manager. On Loaded, it collapses
 * the controls that the mode or the subclass flags disable. It then sets the window height, labels
 * the alignment buttons and defers switching off auto-sizing and moving focus. Subclasses must set
 * the three enable flags before Loaded fires, because they are read only there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Math.Geometry2D;
using Media4 = System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;
using TextAlignment = CyteNo.TrendX.VisualModel.Base2D.TextAlignment;
using Dispatcher = System.Windows.Threading.Dispatcher;
using System.Windows.Threading;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// デフォルト文字入力用ダイアログの基底クラス
    /// </summary>
    public abstract partial class TextDialog : WindowEx
    {

        private readonly CommandManager commandManager;

        private readonly bool isMultiline;

        protected TextDialog(CommandManager commandManager, bool isMultiline)
        {
            this.InitializeComponent();
            this.commandManager = commandManager;
            this.isMultiline = isMultiline;
            // The Model property reads commandManager, so the field must be assigned first, or
            // this line would dereference null.
            NotationUIService.SetNotationManager(this, Model.NotationManager);
            Loaded += this_Loaded;
        }

        protected CommandManager CommandManager { get { return commandManager; } }
        protected Model Model { get { return CommandManager.Model; } }

        protected bool IsMultiline { get { return isMultiline; } }

        /// <summary>
        /// These flags default to true, so every optional control stays visible unless a subclass
        /// clears its flag, as ModelessTextDialog does for the fit check box.
        /// </summary>
        private bool fitsAlignmentRectIsEnabled = true;
        protected bool FitsAlignmentRectIsEnabled
        {
            get { return fitsAlignmentRectIsEnabled; }
            set { fitsAlignmentRectIsEnabled = value; }
        }

        private bool inputMethodIsEnabled = true;
        protected bool InputMethodIsEnabled
        {
            get { return this.inputMethodIsEnabled; }
            set { this.inputMethodIsEnabled = value; }
        }

        private bool textAngleIsEnabled = true;
        protected bool TextAngleIsEnabled
        {
            get { return this.textAngleIsEnabled; }
            set { this.textAngleIsEnabled = value; }
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The final height starts from the laid-out height, then adds the mode's extra space
            // and subtracts each collapsed control's height. For example: 300 + 46 - label 20 -
            // check box 18 = 308 for a single-line dialog without the fit check box.
            double height = this.ActualHeight;
            if (!IsMultiline)
            {
                height += 46;
                height -= label_Prompt.ActualHeight;
                this.label_Prompt.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // Multiline mode adds 92 instead of 46 and keeps the prompt label. It also lets
                // Enter insert line breaks rather than trigger a default button.
                height += 92;
                this.inputTextBox.AcceptsReturn = true;
            }

            if (!FitsAlignmentRectIsEnabled)
            {
                height -= fitsAlignmentRectCheckBox.ActualHeight;
                this.fitsAlignmentRectCheckBox.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (!InputMethodIsEnabled)
            {
                height -= inputMethodGroupBox.ActualHeight;
                this.inputMethodGroupBox.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (!TextAngleIsEnabled)
            {
                height -= textAngleNotationTextBox.ActualHeight;
                labelTextAngle.Visibility = textAngleNotationTextBox.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Setting MinHeight to the same value stops the user from shrinking the window below
            // the computed layout.
            this.Height = this.MinHeight = height;

            foreach (RadioButton item in alignmentPanel.Children)
            {
                TextAlignment alignment = (TextAlignment)item.Tag;
                // The Tag enum value stays the source of truth; only the displayed label comes
                // from TextAlignmentUtility.
                item.Content = TextAlignmentUtility.GetLabel(alignment);
            }

            // Queued at Loaded priority, so it runs after the current load work, including derived
            // Loaded handlers. Auto-sizing is then turned off so the explicit Height stands, and
            // focus moves to the next focusable control.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                this.SizeToContent = System.Windows.SizeToContent.Manual;
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }), System.Windows.Threading.DispatcherPriority.Loaded);

        }

    }
}
