/*
 * Edits a Lines2DMaterial in a WPF dialog page: its list of lines, world or sheet scale,
 * direction, origin units and origin, frame visibility and feel. Update loads the material, and
 * optional per-value content for a multi-selection, into the controls while mute keeps the change
 * handlers quiet; values that are not singular are shown blank. After that, handlers write each
 * edit into MaterialCore and call UpdatePreview, and PreUpdatePreview copies the LineView wrappers
 * back into the material's Lines array. CreateSetElementOperationContent then packages the control
 * state, with null for unset values, together with the isInternalChange and updatesAll flags that
 * Update and the handlers maintain.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// Lines2DMaterialDialogPage.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class Lines2DMaterialDialogPage : MaterialDialogPage
    {
        /// <summary>
        /// The material under edit; the Material setter casts into it, so assigning any other
        /// material type throws InvalidCastException.
        /// </summary>
        private Lines2DMaterial MaterialCore;

        /// <summary>
        /// Editable wrappers for the material's lines, rebuilt on each Update and bound to
        /// lineGroup and lineList; it is null until Update runs, and PreUpdatePreview reads it.
        /// </summary>
        private ObservableCollection<LineView> lines;

        /// <summary>
        /// False when a multi-selection has mixed origin units; this disables the origin boxes and
        /// makes originUnits_Click accept any unit, including the one MaterialCore already holds.
        /// </summary>
        private bool originUnitsIsSingular;

        /// <summary>
        /// Passed into the set content; Update starts it at its updatesAll argument, and any line
        /// edit, addition or removal sets it to true.
        /// </summary>
        private bool isInternalChange;

        /// <summary>
        /// Passed into the set content; Update stores its argument here, and the feel handlers set
        /// it to true.
        /// </summary>
        private bool updatesAll;

        /// <summary>
        /// True only while Update fills the controls, so that value and line change events raised
        /// by that filling neither write back nor refresh the preview.
        /// </summary>
        private bool mute;

        /// <summary>
        /// Lines2DMaterialDialogPageクラスの初期化を行います。
        /// </summary>
        public Lines2DMaterialDialogPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// World scale maps to Normal and sheet scale to Sheet; the same situation goes to all
        /// seven text boxes, both on load and whenever the scale radio changes.
        /// </summary>
        private void UpdateOriginTextBoxNotationAndNotationSituation()
        {
            var sit = MaterialCore.IsWorldScale ? NotationSituations.Normal : NotationSituations.Sheet;

            lineOriginXTextBox.NotationSituation = lineOriginYTextBox.NotationSituation =
                lineDirectionTextBox.NotationSituation = linePitchTextBox.NotationSituation =
                directionTextBox.NotationSituation = originTextBoxX.NotationSituation =
                originTextBoxY.NotationSituation = sit;
        }

        /// <summary>
        /// World units select WidthNormal and every other unit selects WidthLogical; only the two
        /// origin text boxes receive the purpose.
        /// </summary>
        private void UpdateLineWidthTextBoxNotationAndPurpose()
        {
            NotationPurpose purpose;
            switch(this.MaterialCore.OriginUnits)
            {
                case MaterialUnits.World: purpose = NotationPurpose.WidthNormal; break;
                default: purpose = NotationPurpose.WidthLogical; break;
            }

            originTextBoxX.NotationPurpose = originTextBoxY.NotationPurpose = purpose;
        }

        #region MaterialDialogPage の実装

        protected internal override System.Type MaterialType
        {
            get { return typeof(Lines2DMaterial); }
        }

        protected internal override Material Material
        {
            get
            {
                return this.MaterialCore;
            }
            set
            {
                this.MaterialCore = (Lines2DMaterial)value;
            }
        }

        /// <summary>
        /// An empty list stores null rather than a zero-length array; otherwise a fresh array
        /// receives the current wrapper values, so three wrappers give an array of three lines.
        /// </summary>
        protected override void PreUpdatePreview()
        {
            base.PreUpdatePreview();
            if(this.lines.Count == 0)
                this.MaterialCore.Lines = null;
            else
            {
                this.MaterialCore.Lines = new Lines2DMaterial.Line[this.lines.Count];

                for(int i = 0; i < this.lines.Count; i++)
                    this.MaterialCore.Lines[i] = this.lines[i].Value;
            }
        }

        /// <summary>
        /// Fills every control from MaterialCore or, for a multi-selection, from the operation's
        /// content, with handlers muted until the last step.
        /// </summary>
        protected internal override void Update(GetMaterialElementOperation operation, bool updatesAll)
        {
            this.mute = true;

            // Kept so that feelCheckBox_Click can restore this feel when the box is checked again
            // after being cleared.
            this.InitialMaterialFeel = this.Material.Feel;

            // The detailed UI shows the frame checkbox and hides the feel panel; every other UI
            // type shows the reverse.
            if(this.UIType == MaterialUIType.Detailed)
            {
                frameIsVisiblePanel.Visibility = Visibility.Visible;
                feelPanel.Visibility           = Visibility.Collapsed;
            }
            else
            {
                frameIsVisiblePanel.Visibility = Visibility.Collapsed;
                feelPanel.Visibility           = Visibility.Visible;
            }

            this.penThicknessComboBox.UpdateContents(this.Model);
            this.penDashStyleComboBox.UpdateContents(this.Model);
            this.penColorComboBox.UpdateContents(this.Model);

            // Reads Lines only up to ActualLinesCount and wraps each entry, because the collection
            // holds LineView objects rather than the line values themselves.
            this.lines = new ObservableCollection<LineView>();

            for(int i = 0; i < this.MaterialCore.ActualLinesCount; i++)
            {
                // ObservableCollectionは構造体だと動作が不安定なので、構造体を包むクラスを使う
                var line = MaterialCore.Lines[i];

                lines.Add(new LineView(line));
            }

            this.lineGroup.DataContext = this.lines;
            this.lineList.ItemsSource = this.lines;

            this.UpdateOriginTextBoxNotationAndNotationSituation();

            // Content is null for a single material, or when the operation carries no Lines2D
            // content; in that case every value comes from MaterialCore.
            var content = operation != null ? operation.Content as GetLines2DMaterialElementOperationContent : null;

            // The scale radios are set only when the scale is singular; with mixed scales they are
            // left as they are.
            if(content == null || content.IsWorldScale.IsSingular)
            {
                if(!this.MaterialCore.IsWorldScale)
                    this.scaleRadioButton1.IsChecked = true;
                else
                    this.scaleRadioButton2.IsChecked = true;
            }

            // Starts equal to updatesAll; later line edits raise it to true.
            this.isInternalChange = updatesAll;

            // A mixed direction is shown as null, which directionTextBox_ValueChanged ignores, so
            // the blank never overwrites the material.
            if(content == null || content.Direction.IsSingular)
                this.directionTextBox.Value = this.MaterialCore.Direction;
            else
                this.directionTextBox.Value = null;

            if(content == null || content.OriginUnits.IsSingular)
            {
                this.originUnitsIsSingular = true;

                // Each child of unitGroup is expected to be a RadioButton whose Tag holds a
                // MaterialUnits; the first button whose tag matches is checked.
                foreach(RadioButton radioButton in this.unitGroup.Children)
                {
                    if(((MaterialUnits)radioButton.Tag) == MaterialCore.OriginUnits)
                    {
                        radioButton.IsChecked = true;
                        break;
                    }
                }

                this.originTextBoxX.IsEnabled = this.originTextBoxY.IsEnabled = true;

                this.UpdateLineWidthTextBoxNotationAndPurpose();

                if(content == null || content.OriginX.IsSingular)
                    this.originTextBoxX.Value = this.MaterialCore.Origin.X;
                else
                    this.originTextBoxX.Value = null;

                if(content == null || content.OriginY.IsSingular)
                    this.originTextBoxY.Value = this.MaterialCore.Origin.Y;
                else
                    this.originTextBoxY.Value = null;
            }
            else
            {
                // With mixed units the origin cannot be edited meaningfully, so both boxes are
                // disabled and blanked.
                this.originUnitsIsSingular = false;

                this.originTextBoxX.IsEnabled = this.originTextBoxY.IsEnabled = false;

                this.originTextBoxX.Value = this.originTextBoxY.Value = null;
            }

            // With content, the checkbox takes the content's Value while the material takes its
            // SingularValue.
            if(content == null)
                this.frameIsVisibleCheckBox.IsChecked = this.MaterialCore.FrameIsVisible;
            else
            {
                this.frameIsVisibleCheckBox.IsChecked = content.FrameIsVisible.Value;
                this.MaterialCore.FrameIsVisible = content.FrameIsVisible.SingularValue;
            }

            if(content == null)
                this.feelCheckBox.IsChecked = this.MaterialCore.Feel != null;
            else
            {
                this.feelCheckBox.IsChecked = content.HasFeel.Value;
                this.MaterialCore.Feel = content.Feel.SingularValue;
            }

            // Called directly to align feelButton and MaterialCore.Feel with the checkbox; it also
            // sets updatesAll to true.
            this.feelCheckBox_Click(this, new RoutedEventArgs());

            // Assigned after the call above so that the caller's argument replaces the true set by
            // feelCheckBox_Click.
            this.updatesAll = updatesAll;

            this.mute = false;
        }

        /// <summary>
        /// Reads the controls, with null meaning mixed or unset; the lines are taken from
        /// MaterialCore.Lines, which is the array last written by PreUpdatePreview.
        /// </summary>
        protected internal override SetMaterialElementOperationContent CreateSetElementOperationContent()
        {
            bool? frameIsVisible = frameIsVisibleCheckBox.IsChecked;
            MaterialFeel feel = MaterialCore.Feel;

            // Radio 2 gives true (world), radio 1 gives false, and neither checked gives null.
            bool? isWorldScale = (scaleRadioButton2.IsChecked == true) ? true
                : (scaleRadioButton1.IsChecked == true) ? false : (bool?)null;

            double? direction = directionTextBox.Value;

            // Stays null when no unit button is checked, which happens after a mixed-unit load.
            MaterialUnits? originUnits = null;

            foreach(RadioButton radioButton in this.unitGroup.Children)
            {
                if(radioButton.IsChecked == true)
                {
                    originUnits = (MaterialUnits)radioButton.Tag;
                    break;
                }
            }

            double? originX = this.originTextBoxX.Value;
            double? originY = this.originTextBoxY.Value;

            return new SetLines2DMaterialElementOperationContent(frameIsVisible, this.updatesAll, feel, isWorldScale, this.isInternalChange, this.MaterialCore.Lines, direction, originUnits, originX, originY);
        }

        #endregion

        #region イベント処理メソッド

        /// <summary>
        /// Takes world scale from radio 2 and acts only when the value differs from the material,
        /// then refreshes the notation situation.
        /// </summary>
        private void scaleRadioButton_Click(object sender, RoutedEventArgs e)
        {
            bool value;

            if(scaleRadioButton2.IsChecked == true)
                value = true;
            else
                value = false;

            if(value == MaterialCore.IsWorldScale)
                return;

            MaterialCore.IsWorldScale = value;
            UpdateOriginTextBoxNotationAndNotationSituation();
        }

        /// <summary>
        /// Shared by line controls that raise plain EventArgs; the SelectionChangedEventArgs
        /// overload below behaves the same way.
        /// </summary>
        private void line_Changed(object sender, EventArgs e)
        {
            if(this.mute)
                return;

            this.isInternalChange = true;

            UpdatePreview();
        }

        private void line_Changed(object sender, SelectionChangedEventArgs e)
        {
            if(this.mute)
                return;

            this.isInternalChange = true;

            UpdatePreview();
        }

        /// <summary>
        /// Appends a line and selects it; each new line copies the last one rotated by 15 degrees,
        /// so a last direction of 0 gives about 0.2618 radians.
        /// </summary>
        private void addLineButton_Click(object sender, RoutedEventArgs e)
        {
            // At or above LinesMaxCount, shows a message naming the limit and adds nothing.
            if(this.lines.Count >= Lines2DMaterial.LinesMaxCount)
            {
                TrendXApplication.MessageBox(WindowUtility.GetWindowFromVisual(this), XamlConstants.LineLimitExceeded.Resolve(Lines2DMaterial.LinesMaxCount), MessageBoxButton.OK, MessageBoxImage.Hand);

                return;
            }

            Lines2DMaterial.Line line;

            if(this.lines.Count > 0)
            {
                line = this.lines[this.lines.Count - 1].Value;
                line.Direction += AngleType.ToRadian(15);
            }
            else
            {
                line = new Lines2DMaterial.Line();

                // The first line gets a pitch of 10, divided by RootScale under world scale; for
                // example, a RootScale of 100 gives 0.1.
                double pitch = 10;    //規定値

                if(this.MaterialCore.IsWorldScale)
                    pitch /= this.Model.FigureMap.RootScale;

                line.Pitch = pitch;
            }

            lines.Add(new LineView(line));

            lineList.SelectedIndex = lines.Count - 1;

            this.isInternalChange = true;

            UpdatePreview();
        }

        /// <summary>
        /// Removes the selected line, so it needs a selection; with none, SelectedIndex is -1 and
        /// RemoveAt throws.
        /// </summary>
        private void deleteLineButton_Click(object sender, RoutedEventArgs e)
        {
            int index = lineList.SelectedIndex;
            lines.RemoveAt(index);

            this.isInternalChange = true;

            UpdatePreview();
        }

        /// <summary>
        /// A null value is the blank shown for a mixed direction and is skipped; any other value is
        /// written into the material before the preview refreshes.
        /// </summary>
        private void directionTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            if(this.mute)
                return;

            var newValue = this.directionTextBox.Value;

            if(newValue == null)
                return;

            this.MaterialCore.Direction = newValue.Value;
            UpdatePreview();
        }

        /// <summary>
        /// The click is ignored only when units are already singular and unchanged; otherwise the
        /// units apply, the origin boxes are enabled and their notation purpose is updated.
        /// </summary>
        private void originUnits_Click(object sender, RoutedEventArgs e)
        {
            var unitRadioButton = (RadioButton)sender;
            var newUnits = (MaterialUnits)unitRadioButton.Tag;

            if(this.originUnitsIsSingular && newUnits == MaterialCore.OriginUnits)
                return;

            MaterialCore.OriginUnits = newUnits;
            this.originUnitsIsSingular = true;
            this.originTextBoxX.IsEnabled = true;
            this.originTextBoxY.IsEnabled = true;
            UpdateLineWidthTextBoxNotationAndPurpose();

            UpdatePreview();
        }

        /// <summary>
        /// Copies Origin, changes the coordinate that matches the sender, and assigns the copy back
        /// so the material's Origin setter runs.
        /// </summary>
        private void originTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            if(this.mute)
                return;

            if(e.NewValue == null)
                return;

            var newOrigin = MaterialCore.Origin;

            if(sender == this.originTextBoxX)
                newOrigin.X = e.NewValue.Value;
            else if(sender == this.originTextBoxY)
                newOrigin.Y = e.NewValue.Value;

            this.MaterialCore.Origin = newOrigin;

            UpdatePreview();
        }

        /// <summary>
        /// A class wrapper that holds its own copy of a line; each setter changes that copy and
        /// raises PropertyChanged, and PreUpdatePreview reads the copy through Value.
        /// </summary>
        private sealed class LineView : INotifyPropertyChanged
        {
            private Lines2DMaterial.Line value;

            public LineView(Lines2DMaterial.Line value)
            {
                this.value = value;
            }

            public Lines2DMaterial.Line Value
            {
                get { return value; }
            }

            public uint PenThickness
            {
                get
                {
                    return value.PenThickness;
                }
                set
                {
                    this.value.PenThickness = value;
                    RaiseChanged("PenThickness");
                }
            }

            public uint PenDashStyle
            {
                get
                {
                    return value.PenDashStyle;
                }
                set
                {
                    this.value.PenDashStyle = value;
                    RaiseChanged("PenDashStyle");
                }
            }

            public uint PenColor
            {
                get
                {
                    return value.PenColor;
                }
                set
                {
                    this.value.PenColor = value;
                    RaiseChanged("PenColor");
                }
            }

            /// <summary>
            /// Raises all three names, so bindings to the vector or to either coordinate refresh;
            /// the X and Y setters raise Origin together with their own name.
            /// </summary>
            public Vector2 Origin
            {
                get
                {
                    return value.Origin;
                }
                set
                {
                    this.value.Origin = value;
                    RaiseChanged("Origin", "OriginX", "OriginY");
                }
            }

            public double OriginX
            {
                get
                {
                    return this.value.Origin.X;
                }
                set
                {
                    var origin = this.value.Origin;
                    origin.X = value;
                    this.value.Origin = origin;
                    RaiseChanged("Origin", "OriginX");
                }
            }

            public double OriginY
            {
                get
                {
                    return this.value.Origin.Y;
                }
                set
                {
                    var origin = this.value.Origin;
                    origin.Y = value;
                    this.value.Origin = origin;
                    RaiseChanged("Origin", "OriginY");
                }
            }

            public double Direction
            {
                get
                {
                    return value.Direction;
                }
                set
                {
                    this.value.Direction = value;
                    RaiseChanged("Direction");
                }
            }

            public double Pitch
            {
                get
                {
                    return value.Pitch;
                }
                set
                {
                    this.value.Pitch = value;
                    RaiseChanged("Pitch");
                }
            }

            /// <summary>
            /// Checks for subscribers before each raise, so a handler that unsubscribes midway
            /// stops the remaining notifications.
            /// </summary>
            private void RaiseChanged(params string[] names)
            {
                foreach(var name in names)
                {
                    if(this.PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// A one-way converter: the ConverterParameter is the format string, any target type other
        /// than string returns null, and ConvertBack throws. The cast to Vector2 comes before the
        /// type check, so a value of any other type throws first.
        /// </summary>
        internal sealed class LineOriginConverter : IValueConverter
        {
            public static readonly IValueConverter NormalConverter = new LineOriginConverter();

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var origin = (Vector2)value;

                if(targetType != typeof(string))
                    return null;

                var format = (string)parameter;

                return origin.ToString(format, culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// An indeterminate (null) checkbox state is stored as false.
        /// </summary>
        private void frameIsVisibleCheckBox_Click(object sender, RoutedEventArgs e)
        {
            MaterialCore.FrameIsVisible = this.frameIsVisibleCheckBox.IsChecked ?? false;

            UpdatePreview();
        }

        /// <summary>
        /// Checking restores InitialMaterialFeel only when the material has no feel, and clearing
        /// removes the feel; either way it enables or disables feelButton and sets updatesAll.
        /// </summary>
        private void feelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if(feelCheckBox.IsChecked == true)
            {
                if(MaterialCore.Feel == null)
                    MaterialCore.Feel = this.InitialMaterialFeel;

                feelButton.IsEnabled = true;
            }
            else
            {
                MaterialCore.Feel = null;

                feelButton.IsEnabled = false;
            }

            updatesAll = true;
        }

        /// <summary>
        /// Opens the feel dialog on the current feel; only a true result marks updatesAll.
        /// </summary>
        private void feelButton_Click(object sender, RoutedEventArgs e)
        {
            var result = new MaterialFeelDialog(this.Model, MaterialCore.Feel) { Owner = WindowUtility.GetWindowFromVisual(this) }.ShowDialog();

            if(result != true)
                return;

            updatesAll = true;
        }

        #endregion
    }
}
