/*
 * Lets the user edit text on the current 2D selection. On load it fills the text box, fit check
 * box and alignment radio buttons from the selection's current values. On OK it builds one
 * SetTextElementOperation from those controls and applies it to the selections inside a single
 * model edit. The multiline flag given to the constructor decides whether the fit check box is
 * enabled.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    sealed class TextCreationDialog : TextDialog
    {
        private readonly bool _enablesMultiline;

        public TextCreationDialog(CommandManager commandManager, bool enablesMultiline, bool inclinableTextEnabled = false)
            : base(commandManager,inclinableTextEnabled)
        {
            this._enablesMultiline=enablesMultiline;
            this.InputMethodIsEnabled=false;
            this.TextAngleIsEnabled=false;
            this.Loaded+=this.this_Loaded;
            this.okButton.Click+=this.okButton_Click;
        }

        private CommandSupport2D support {
            get {
                return this.CommandManager.GetSupport<CommandSupport2D>();
            }
        }

        void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if(!this._enablesMultiline) {
                this.fitsAlignmentRectCheckBox.IsEnabled=false;
            }
            var support=this.support;
            // IsMultiline picks which of the two selected text values is shown.
            var text=this.IsMultiline ? support.SelectedMultilineText.Value : support.SelectedSingleLineText.Value;
            // Values are taken only when IsSingular holds; otherwise null leaves the check box and
            // radio buttons at their defaults.
            var value=support.SelectedFitsAlignmentRect.IsSingular ? support.SelectedFitsAlignmentRect.Value : (bool?)null;
            var alignment=support.SelectedAlignment.IsSingular ? support.SelectedAlignment.Value : (TextAlignment?)null;
            this.inputTextBox.Text=text;
            if(value!=null) {
                this.fitsAlignmentRectCheckBox.IsChecked=value;
            }
            if(alignment==null) {
                return;
            }
            // Checks the first radio button whose tag equals the selected alignment.
            foreach(System.Windows.Controls.RadioButton radioButton in this.alignmentPanel.Children) {
                var tag=(TextAlignment)radioButton.Tag;
                if(tag==alignment.Value) {
                    radioButton.IsChecked=true;
                    break;
                }
            }
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            if(!ValidationCheckHelper.Validate(this,true)) {
                return;
            }
            string text=null;
            bool? fitsAlignmentRect;
            TextAlignment? alignment;
            // Empty input becomes null, and the operation's first argument records whether any
            // text was entered.
            if(!String.IsNullOrEmpty(this.inputTextBox.Text)) {
                text=this.inputTextBox.Text;
            }
            fitsAlignmentRect=this.fitsAlignmentRectCheckBox.IsChecked;
            // Tag of the first checked radio button, or null when none is checked.
            alignment=
                (from radioButton in this.alignmentPanel.Children.Cast<System.Windows.Controls.RadioButton>()
                 where radioButton.IsChecked==true
                 select (TextAlignment?)radioButton.Tag).FirstOrDefault();
            // Groups the operation into one edit titled by the window; on an exception the edit is
            // discarded and the exception rethrown, and EndEdit runs in every case.
            Model.BeginEdit(this.Title);
            try {
                var parameter=new SetTextElementOperation(text!=null,text,fitsAlignmentRect,alignment,this.IsMultiline);
                // Commands are refreshed only when OperateSelections returns true.
                if(Model.OperateSelections(true,parameter)) {
                    this.CommandManager.RefreshCommand();
                }
            } catch {
                Model.DiscardEdit();
                throw;
            } finally {
                Model.EndEdit();
            }
            this.DialogResult=true;
        }
    }
}
