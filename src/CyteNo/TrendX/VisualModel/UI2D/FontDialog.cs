/*
 * Provides a font editing window in two layers. An abstract base window attaches the notation
 * manager, lists the style check boxes and prepares controls on load. A sealed subclass fills
 * those controls from a text command parameter's font and, on OK, copies them back into that font
 * and closes with a true result. The subclass constructor runs after the base has built the
 * controls, so it can fill them directly.
 */
using System.Collections.Generic;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    sealed class TextFontDialog : FontDialog
    {
        /// <summary>
        /// Parameter whose font both seeds the controls and receives the edited values.
        /// </summary>
        private readonly Text2DCommandParameter _parameter;

        public TextFontDialog(Model model, Text2DCommandParameter parameter, bool enablesLineSpacing = false)
            : base(model, NotationSituations.Sheet)
        {
            this._parameter=parameter;
            // Read by the base Loaded handler, so it must be set before the window loads; when
            // false the line spacing box is disabled.
            this.EnablesLineSpacing=enablesLineSpacing;
            var font=parameter.Font;
            this.familyComboBox.SelectedFamilyName=font.FamilyName;
            this.sizeBox.Value=font.Size;
            var style=font.Style;
            foreach(var checkBox in this.StyleCheckBoxes) {
                var flag=(FontStyle)checkBox.Tag;
                // A box is checked when its tag flag is set in the style, so a style holding two
                // flags checks exactly the two boxes tagged with them.
                checkBox.IsChecked=0!=(style&flag);
            }
            this.penColorComboBox.SelectedValue=font.PenColor;
            this.stretchBox.Value=font.ActualStretch;
            this.spacingBox.Value=font.Spacing;
            this.lineSpacingBox.Value=font.LineSpacing;
            this.orientationBox.Value=font.Orientation;
            this.okButton.Click+=this.okButton_Click;
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            // When validation fails the dialog stays open and the font is left unchanged.
            if(!ValidationCheckHelper.Validate(this,true)) {
                return;
            }
            var parameter=this._parameter;
            var font=parameter.Font;
            font.FamilyName=this.familyComboBox.SelectedFamilyName;
            // Empty numeric boxes are stored as zero, here and in the lines below.
            font.Size=this.sizeBox.Value??0;
            foreach(var checkBox in this.StyleCheckBoxes) {
                var flag=(FontStyle)checkBox.Tag;
                // Only a definite true or false changes the flag; an indeterminate box leaves that
                // bit as it was.
                bool? value=checkBox.IsChecked;
                if(value==true) {
                    font.Style|=flag;
                } else if(value==false) {
                    font.Style&=~flag;
                }
            }
            font.Stretch=this.stretchBox.Value??0;
            font.Spacing=this.spacingBox.Value??0;
            font.LineSpacing=this.lineSpacingBox.Value??0;
            font.Orientation=this.orientationBox.Value??0;
            font.PenColor=this.penColorComboBox.SelectedValue??0u;
            // Assigns the edited font back to the parameter for the caller to read.
            parameter.Font=font;
            // Setting a true result closes the dialog.
            this.DialogResult=true;
        }
    }

    public abstract partial class FontDialog : System.Windows.Window
    {
        private readonly Model model;

        public static readonly System.Windows.DependencyProperty NotationSituationProperty
            = System.Windows.DependencyProperty.Register("NotationSituation", typeof(NotationSituation), typeof(FontDialog), new System.Windows.UIPropertyMetadata(NotationSituations.Normal));

        protected FontDialog(Model model, NotationSituation situation)
        {
            this.model=model;
            this.NotationSituation=situation;
            // Attached before InitializeComponent so the manager is already on the window when the
            // XAML content is built.
            NotationUIService.SetNotationManager(this,model.NotationManager);
            this.InitializeComponent();
            this.Loaded+=this.this_Loaded;
        }
        public NotationSituation NotationSituation {
            get {
                return (NotationSituation)this.GetValue(NotationSituationProperty);
            }
            set {
                this.SetValue(NotationSituationProperty,value);
            }
        }

        protected IEnumerable<System.Windows.Controls.CheckBox> StyleCheckBoxes {
            get {
                // Yields every child of the style grid cast to a check box, then the underline box
                // separately.
                foreach(System.Windows.Controls.CheckBox checkBox in this.styleGrid.Children) {
                    yield return checkBox;
                }
                yield return this.isUnderlinedCheckBox;
            }
        }

        public bool EnablesLineSpacing {
            get;
            set;
        }

        private void updateColorBox()
        {
            this.penColorComboBox.UpdateContents(this.model);
        }

        void this_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if(!this.EnablesLineSpacing) {
                this.lineSpacingBox.IsEnabled=false;
            }
            this.updateColorBox();
            // Moves keyboard focus forward from the window into its first control.
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        }
    }
}
