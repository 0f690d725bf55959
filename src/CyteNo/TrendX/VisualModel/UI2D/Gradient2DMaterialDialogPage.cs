/*
 * A WPF dialog page for editing a two-color gradient material: its gradient type, base and peak
 * colors, peak position, direction, frame visibility and an optional feel. The Material setter
 * must supply the material before Update runs, since Update reads it to fill the controls and may
 * write frame visibility and feel into it from an optional operation content. While the user
 * edits, handlers write each change straight into the held material and refresh the preview.
 * CreateSetElementOperationContent then reads the controls back into a set-operation content,
 * leaving a field null wherever its control holds no value.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using CyteNo.TrendX.Controls;
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.VisualModel.Elements.Materials;
    using CyteNo.TrendX.VisualModel.UI;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;

    public sealed partial class Gradient2DMaterialDialogPage : MaterialDialogPage, IComponentConnector
    {
        private Gradient2DMaterial material;
        /// <summary>
        /// Taken from the Update argument, then forced to true when the feel checkbox is clicked or
        /// the feel dialog is accepted; it is passed on in the set-operation content.
        /// </summary>
        private bool updatesAll;
        /// <summary>
        /// True only while Update fills the controls, so the color, peak-position and direction
        /// handlers ignore the change events that filling raises.
        /// </summary>
        private bool isInitializing;

        public Gradient2DMaterialDialogPage()
        {
            this.InitializeComponent();
        }

        protected internal override Type MaterialType
        {
            get { return typeof(Gradient2DMaterial); }
        }

        protected internal override Material Material
        {
            get{ return this.material; }
            // The cast throws InvalidCastException for any material that is not a
            // Gradient2DMaterial; null passes through and makes Update fail later.
            set{ this.material = (Gradient2DMaterial)value; }
        }

        protected internal override void Update(GetMaterialElementOperation operation, bool updatesAll)
        {
            this.isInitializing = true;
            // Captured before the content may overwrite Feel, so that re-checking the feel box can
            // restore this feel.
            this.InitialMaterialFeel = this.material.Feel;
            // Any other UIType value leaves both panels as they were.
            switch(this.UIType)
            {
                case MaterialUIType.Standard:
                    this.standardMaterialPanel.Visibility = Visibility.Visible;
                    this.feelMaterialPanel.Visibility = Visibility.Collapsed;
                    break;

                case MaterialUIType.Feel:
                    this.standardMaterialPanel.Visibility = Visibility.Collapsed;
                    this.feelMaterialPanel.Visibility = Visibility.Visible;
                    break;
            }
            // Content is null when there is no operation or its content is of another type; each
            // control is then filled from the material alone.
            GetGradient2DMaterialElementOperationContent content = operation == null ? null : operation.Content as GetGradient2DMaterialElementOperationContent;
            // When the content reports the gradient type as not singular, this code checks no
            // radio button.
            if(content == null || content.GradientType.IsSingular)
            {
                foreach(RadioButton radioButton in this.typePanel.Children)
                {
                    // Each child of typePanel must be a RadioButton whose Tag holds a
                    // Gradient2DMaterialType, or the casts throw.
                    Gradient2DMaterialType type = (Gradient2DMaterialType)radioButton.Tag;
                    if(type == this.material.GradientType)
                    {
                        radioButton.IsChecked = true;
                        break;
                    }
                }
            }
            Color baseColor = ColorType.FromArgb(this.material.BaseColor);
            Color peakColor = ColorType.FromArgb(this.material.PeakColor);
            if(content == null || content.BaseColor.IsSingular)
            {
                this.baseColorComboBox.SelectedColor = baseColor;
            }
            else
            {
                // For a non-singular color only the default is set and SelectedColor is left
                // untouched.
                this.baseColorComboBox.DefaultColor = baseColor;
            }
            if(content == null || content.PeakColor.IsSingular)
            {
                this.peakColorComboBox.SelectedColor = peakColor;
            }
            else
            {
                this.peakColorComboBox.DefaultColor = peakColor;
            }
            if(content == null || content.PeakPosition.IsSingular)
            {
                this.peakPositionTextBox.Value = this.material.PeakPosition;
            }
            else
            {
                // A null value empties the box, so CreateSetElementOperationContent later yields a
                // null peak position unless the user types one.
                this.peakPositionTextBox.Value = null;
            }
            if(content == null || content.Direction.IsSingular)
            {
                this.directionTextBox.Value = this.material.Direction;
            }
            else
            {
                this.directionTextBox.Value = null;
            }
            if(content != null)
            {
                // The checkbox shows the content's Value, while the material takes SingularValue.
                this.frameIsVisibleCheckBox.IsChecked = content.FrameIsVisible.Value;
                this.material.FrameIsVisible = content.FrameIsVisible.SingularValue;
            }
            else
            {
                this.frameIsVisibleCheckBox.IsChecked = this.material.FrameIsVisible;
            }
            if(content != null)
            {
                this.feelCheckBox.IsChecked = content.HasFeel.Value;
                this.material.Feel = content.Feel.SingularValue;
            }
            else
            {
                this.feelCheckBox.IsChecked = this.material.Feel != null;
            }
            // Running the click handler brings Feel and the feel button's enabled state in line
            // with the checkbox; it also sets updatesAll to true, so the assignment that follows
            // must come after it for the caller's value to hold.
            this.feelCheckBox_Click(this, new RoutedEventArgs());
            this.updatesAll = updatesAll;
            this.isInitializing = false;
        }

        protected internal override SetMaterialElementOperationContent CreateSetElementOperationContent()
        {
            bool? frameIsVisible = this.frameIsVisibleCheckBox.IsChecked;
            MaterialFeel feel = this.material.Feel;
            Gradient2DMaterialType? gradientType = null;
            foreach(RadioButton radioButton in this.typePanel.Children)
            {
                bool? isChecked = radioButton.IsChecked;
                // An unchecked or indeterminate button counts as not checked; if none is checked,
                // gradientType stays null.
                if(isChecked.GetValueOrDefault())
                {
                    gradientType = new Gradient2DMaterialType?((Gradient2DMaterialType)radioButton.Tag);
                    break;
                }
            }
            uint? baseColor = null;
            uint? peakColor = null;
            if(this.baseColorComboBox.InternalSelectedColor != null)
            {
                baseColor = new uint?(ColorType.ToArgb(this.baseColorComboBox.SelectedColor));
            }
            if(this.peakColorComboBox.InternalSelectedColor != null)
            {
                peakColor = new uint?(ColorType.ToArgb(this.peakColorComboBox.SelectedColor));
            }
            float? peakPosition = null;
            if(this.peakPositionTextBox.Value != null)
            {
                // The double from the box is narrowed to float to match the material's peak
                // position.
                peakPosition = new float?((float)this.peakPositionTextBox.Value.Value);
            }
            double? direction = this.directionTextBox.Value;
            return new SetGradient2DMaterialElementOperationContent(frameIsVisible, this.updatesAll, feel, gradientType, baseColor, peakColor, peakPosition, direction);
        }

        private void typeButton_Click(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            this.material.GradientType = (Gradient2DMaterialType)radioButton.Tag;
            this.UpdatePreview();
        }

        private void colorComboBox_SelectedColorChanged(object sender, ColorChangedEventArgs e)
        {
            // Skipped during Update so that loading values does not write them back into the
            // material.
            if(!this.isInitializing)
            {
                uint argb = ColorType.ToArgb(e.NewColor);
                // Both combo boxes share this handler; the sender decides which color is written.
                if(sender == this.baseColorComboBox)
                {
                    this.material.BaseColor = argb;
                }
                else if(sender == this.peakColorComboBox)
                {
                    this.material.PeakColor = argb;
                }
                this.UpdatePreview();
            }
        }

        private void peakPositionTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            if(!this.isInitializing)
            {
                double? newValue = e.NewValue;
                // A cleared box (null) leaves the material's peak position as it was and skips the
                // preview refresh.
                if(newValue != null)
                {
                    this.material.PeakPosition = (float)newValue.Value;
                    this.UpdatePreview();
                }
            }
        }

        private void directionTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            if(!this.isInitializing)
            {
                double? newValue = e.NewValue;
                // As with peak position, a cleared box changes nothing.
                if(newValue != null)
                {
                    this.material.Direction = newValue.Value;
                    this.UpdatePreview();
                }
            }
        }

        private void frameIsVisibleCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox counts as false.
            this.material.FrameIsVisible = this.frameIsVisibleCheckBox.IsChecked ?? false;
            this.UpdatePreview();
        }

        private void feelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool? isChecked = this.feelCheckBox.IsChecked;
            // Unchecked or indeterminate both remove the feel and disable the feel button.
            if(!isChecked.GetValueOrDefault())
            {
                this.material.Feel = null;
                this.feelButton.IsEnabled = false;
            }
            else
            {
                if(this.material.Feel == null)
                {
                    // Restores the feel captured at the start of Update; this stays null if the
                    // material had no feel then.
                    this.material.Feel = this.InitialMaterialFeel;
                }
                this.feelButton.IsEnabled = true;
            }
            // Any toggle of the feel box marks the whole material for update.
            this.updatesAll = true;
        }

        private void feelButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog runs modally, owned by the window that holds this page; only a true
            // result marks all properties for update.
            bool? result = new MaterialFeelDialog(base.Model, this.material.Feel) { Owner = WindowUtility.GetWindowFromVisual(this) }.ShowDialog();
            if(result.GetValueOrDefault())
            {
                this.updatesAll = true;
            }
        }
    }
}
