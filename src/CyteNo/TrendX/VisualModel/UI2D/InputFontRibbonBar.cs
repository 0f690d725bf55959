/*
 * Edits the font used for new text, which is held in CommandSupport2D.TextParameter, rather than
 * the font of any selection. UpdateState copies parameter.Font into the four controls, skipping a
 * control that has keyboard focus. Each input handler returns while IsChangingInternally is set.
 * Otherwise it reads parameter.Font, changes one member and assigns the whole Font back to the
 * property. IsMultiline has no effect on the controls and is only handed to the font dialog.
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
    public sealed class InputFontRibbonBar : FontRibbonBar
    {
        /// <summary>
        /// Read only when the dialog launcher opens TextFontDialog.
        /// </summary>
        private bool isMultiline = false;

        public InputFontRibbonBar()
            : base(NotationSituations.Sheet)
        {
            this.DialogLauncherClick += this.this_DialogLauncherClick;
            this.familyComboBox.InputCompleted += this.familyComboBox_InputCompleted;
            // Size is hooked to ValueChanged, so every change to the box rewrites the parameter.
            // Family, by contrast, waits for InputCompleted.
            this.sizeTextBox.ValueChanged += this.sizeTextBox_ValueChanged;
            foreach (CheckBox child in this.styleStackPanel.Items)
            {
                child.Click += this.styleCheckBox_Click;
            }
            this.colorComboBox.SelectionChanged += this.colorComboBox_SelectionChanged;
        }

        public bool IsMultiline
        {
            get
            {
                return this.isMultiline;
            }
            set
            {
                this.isMultiline = value;
            }
        }

        private void UpdateFamilyComboBox()
        {
            if (this.familyComboBox.IsKeyboardFocusWithin)
            {
                return;
            }
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            this.familyComboBox.SelectedFamilyName = parameter.Font.FamilyName;
        }

        private void UpdateSizeTextBox()
        {
            if (this.sizeTextBox.IsKeyboardFocusWithin)
            {
                return;
            }
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            this.sizeTextBox.Value = (double?)parameter.Font.Size;
        }

        /// <summary>
        /// These check boxes are two-state. A box is checked when the parameter's style shares any
        /// bit with the box's Tag flag, so it is never set to null here.
        /// </summary>
        private void UpdateStyleCheckBox()
        {
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            FontStyle style = parameter.Font.Style;
            foreach (CheckBox checkBox in this.styleStackPanel.Items)
            {
                if (checkBox.IsKeyboardFocusWithin)
                {
                    continue;
                }
                FontStyle tag = (FontStyle)checkBox.Tag;
                checkBox.IsChecked = (style & tag) != 0;
            }
        }

        private void UpdateColorComboBox()
        {
            if (this.colorComboBox.IsKeyboardFocusWithin)
            {
                return;
            }
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            this.colorComboBox.SelectedValue = (uint?)parameter.Font.PenColor;
        }

        protected override void UpdateState()
        {
            this.UpdateFamilyComboBox();
            this.UpdateSizeTextBox();
            this.UpdateStyleCheckBox();
            this.UpdateColorComboBox();
        }

        private void this_DialogLauncherClick(object sender, EventArgs e)
        {
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            // The dialog receives the shared parameter object together with IsMultiline.
            TextFontDialog dialog = new TextFontDialog(this.Model, parameter, this.IsMultiline);
            dialog.Owner = WindowUtility.GetWindowFromVisual(this);
            dialog.ShowDialog();
        }

        private void familyComboBox_InputCompleted(object sender, InputCompleteEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            // The Font is changed locally and then assigned back through parameter.Font, so the
            // property setter receives the new value.
            Font font = parameter.Font;
            // No null or empty check is made here, so whatever the combo box holds is stored as
            // the family name.
            font.FamilyName = this.familyComboBox.SelectedFamilyName;
            parameter.Font = font;
        }

        private void sizeTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            Font font = parameter.Font;
            double? size = this.sizeTextBox.Value;
            // An empty size box stores 0.0 rather than leaving the old size.
            font.Size = size != null ? (double)size : 0.0;
            parameter.Font = font;
        }

        private void styleCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            CheckBox checkBox = (CheckBox)sender;
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            Font font = parameter.Font;
            FontStyle tag = (FontStyle)checkBox.Tag;
            // Checking ORs the flag in and unchecking masks it out. For example, with style Bold |
            // Italic, unchecking the Bold box leaves Italic. IsChecked.Value throws if the box is
            // indeterminate.
            if (checkBox.IsChecked.Value)
            {
                font.Style |= tag;
            }
            else
            {
                font.Style &= ~tag;
            }
            parameter.Font = font;
        }

        private void colorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsChangingInternally)
            {
                return;
            }
            Text2DCommandParameter parameter = CommandSupport2D.TextParameter;
            Font font = parameter.Font;
            uint? penColor = this.colorComboBox.SelectedValue;
            // No colour selection stores 0 as the pen colour.
            font.PenColor = penColor != null ? (uint)penColor : 0U;
            parameter.Font = font;
        }
    }
}
