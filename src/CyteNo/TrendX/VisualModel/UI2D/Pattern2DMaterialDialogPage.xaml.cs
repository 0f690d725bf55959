/*
 * Edits one pattern material in a WPF dialog page and builds the operation content that carries
 * the edited values back out. Update fills every control from the material and from an optional
 * GetPattern2DMaterialElementOperationContent, and sets the once flags that record which fields
 * hold a single shown value. The event handlers then write each user edit straight into the
 * material and call UpdatePreview. CreateSetElementOperationContent reads the controls back into a
 * SetPattern2DMaterialElementOperationContent, so a control left blank gives a null value. The
 * isPreviewing flag is raised for the whole of Update, so that selection and value events caused
 * by filling controls from code do not write back into the material.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
  public sealed partial class Pattern2DMaterialDialogPage : MaterialDialogPage
  {

    /// <summary>
    /// The named controls used by every other member exist only after InitializeComponent has
    /// loaded the markup, so it must run first.
    /// </summary>
    public Pattern2DMaterialDialogPage()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Chooses the notation situation for all numeric boxes from the scale mode: Normal when the
    /// material uses world scale, Sheet otherwise. Update calls it, and so does
    /// scaleRadioButton_Click after the scale changes, so every box formats with the current mode.
    /// </summary>
    private void UpdateParameterNotationSituations()
    {
      NotationSituation situation = this.material.IsWorldScale ?
        NotationSituations.Normal :
        NotationSituations.Sheet;
      this.originYTextBox.NotationSituation = situation;
      this.paramTextBox0.NotationSituation =
        this.paramTextBox1.NotationSituation =
        this.paramTextBox2.NotationSituation =
        this.paramTextBox3.NotationSituation =
        this.directionTextBox.NotationSituation =
        this.originXTextBox.NotationSituation = situation;
    }
    /// <summary>
    /// Keeps the recent-type list in the command parameter and binds the type list box to it. A
    /// null type rebinds the list but leaves the selection untouched. Because it is called outside
    /// Update, setting SelectedValue here fires typeListBox_SelectionChanged, which applies the
    /// type to the material.
    /// </summary>
    private void SetPatternType(Pattern2DMaterialType patternType)
    {
      var support = base.CommandManager.GetSupport<CommandSupport2D>();
      var parameter = support.GetParameter<Pattern2DMaterialCommandParameter>();
      // The type is added before the list is rebound, so SelectedValue can find it among the
      // items.
      if (!object.ReferenceEquals(patternType, null))
      {
        parameter.AddRecentType(patternType);
      }
      this.typeListBox.ItemsSource = parameter.RecentTypes;
      if (!object.ReferenceEquals(patternType, null))
      {
        this.typeListBox.SelectedValue = patternType;
      }
    }
    /// <summary>
    /// Enables the pen and parameter controls and sets their labels, purposes, zero rule and
    /// limits. When usesPatternType is true, all of this comes from the material's pattern type and
    /// setting is not read, so a null setting is fine. When it is false, only the pen controls are
    /// decided, each enabled unless its setting value IsNone, and the four parameter boxes stay
    /// disabled with no label.
    /// </summary>
    private void UpdateParameterControls(bool usesPatternType, GetPattern2DMaterialElementOperationContent setting)
    {
      // Every control starts disabled, unlabelled, allowing zero and without limits, so anything
      // the pattern type does not describe keeps these values.
      bool pen0ThicknessIsEnabled = false,
        pen0DashStyleIsEnabled = false,
        pen0ColorIsEnabled = false,
        pen1ThicknessIsEnabled = false,
        pen1DashStyleIsEnabled = false,
        pen1ColorIsEnabled = false;
      bool param0IsEnabled = false,
        param1IsEnabled = false,
        param2IsEnabled = false,
        param3IsEnabled = false;
      string label0 = null,
        label1 = null,
        label2 = null,
        label3 = null;
      NotationPurpose purpose0 = NotationPurpose.None,
        purpose1 = NotationPurpose.None,
        purpose2 = NotationPurpose.None,
        purpose3 = NotationPurpose.None;
      bool allowsZero0 = true,
        allowsZero1 = true,
        allowsZero2 = true,
        allowsZero3 = true;
      double? minValue0 = null,
        minValue1 = null,
        minValue2 = null,
        minValue3 = null;
      double? maxValue0 = null,
        maxValue1 = null,
        maxValue2 = null,
        maxValue3 = null;

      if (usesPatternType)
      {
        var patternType = this.material.PatternType;
        if (patternType.Pen0 != null)
        {
          pen0ThicknessIsEnabled = patternType.Pen0.ThicknessIsEnabled;
          pen0DashStyleIsEnabled = patternType.Pen0.DashStyleIsEnabled;
          pen0ColorIsEnabled = patternType.Pen0.ColorIsEnabled;
        }
        if (patternType.Pen1 != null)
        {
          pen1ThicknessIsEnabled = patternType.Pen1.ThicknessIsEnabled;
          pen1DashStyleIsEnabled = patternType.Pen1.DashStyleIsEnabled;
          pen1ColorIsEnabled = patternType.Pen1.ColorIsEnabled;
        }
        // A parameter slot is enabled only when the type defines it. Example: a type with
        // Parameter0 and Parameter1 but no Parameter2 or Parameter3 enables two boxes and leaves
        // the last two disabled, with null labels.
        if (patternType.Parameter0 != null)
        {
          param0IsEnabled = true;
          // Appending an empty string makes the label a string and turns a null Label into an
          // empty one.
          label0 = patternType.Parameter0.Label + "";
          purpose0 = patternType.Parameter0.Purpose;
          allowsZero0 = patternType.Parameter0.AllowsZero;
          minValue0 = patternType.Parameter0.MinValue;
          maxValue0 = patternType.Parameter0.MaxValue;
        }
        if (patternType.Parameter1 != null)
        {
          param1IsEnabled = true;
          label1 = patternType.Parameter1.Label + "";
          purpose1 = patternType.Parameter1.Purpose;
          allowsZero1 = patternType.Parameter1.AllowsZero;
          minValue1 = patternType.Parameter1.MinValue;
          maxValue1 = patternType.Parameter1.MaxValue;
        }
        if (patternType.Parameter2 != null)
        {
          param2IsEnabled = true;
          label2 = patternType.Parameter2.Label + "";
          purpose2 = patternType.Parameter2.Purpose;
          allowsZero2 = patternType.Parameter2.AllowsZero;
          minValue2 = patternType.Parameter2.MinValue;
          maxValue2 = patternType.Parameter2.MaxValue;
        }
        if (patternType.Parameter3 != null)
        {
          param3IsEnabled = true;
          label3 = patternType.Parameter3.Label + "";
          purpose3 = patternType.Parameter3.Purpose;
          allowsZero3 = patternType.Parameter3.AllowsZero;
          minValue3 = patternType.Parameter3.MinValue;
          maxValue3 = patternType.Parameter3.MaxValue;
        }
      }
      else
      {
        pen0ThicknessIsEnabled = !setting.Pen0Thickness.IsNone;
        pen0DashStyleIsEnabled = !setting.Pen0DashStyle.IsNone;
        pen0ColorIsEnabled = !setting.Pen0Color.IsNone;
        pen1ThicknessIsEnabled = !setting.Pen1Thickness.IsNone;
        pen1DashStyleIsEnabled = !setting.Pen1DashStyle.IsNone;
        pen1ColorIsEnabled = !setting.Pen1Color.IsNone;
      }

      this.penComboBoxPen0Thickness.IsEnabled = pen0ThicknessIsEnabled;
      this.penComboBoxPen0DashPattern.IsEnabled = pen0DashStyleIsEnabled;
      this.penComboBoxPen0Color.IsEnabled = pen0ColorIsEnabled;
      this.penComboBoxPen1Thickness.IsEnabled = pen1ThicknessIsEnabled;
      this.penComboBoxPen1DashPattern.IsEnabled = pen1DashStyleIsEnabled;
      this.penComboBoxPen1Color.IsEnabled = pen1ColorIsEnabled;
      this.paramLabel0.Content = label0;
      this.paramLabel1.Content = label1;
      this.paramLabel2.Content = label2;
      this.paramLabel3.Content = label3;
      this.paramTextBox0.IsEnabled = param0IsEnabled;
      this.paramTextBox1.IsEnabled = param1IsEnabled;
      this.paramTextBox2.IsEnabled = param2IsEnabled;
      this.paramTextBox3.IsEnabled = param3IsEnabled;
      this.paramTextBox0.NotationPurpose = purpose0;
      this.paramTextBox1.NotationPurpose = purpose1;
      this.paramTextBox2.NotationPurpose = purpose2;
      this.paramTextBox3.NotationPurpose = purpose3;
      this.paramTextBox0.AllowsZero = allowsZero0;
      this.paramTextBox1.AllowsZero = allowsZero1;
      this.paramTextBox2.AllowsZero = allowsZero2;
      this.paramTextBox3.AllowsZero = allowsZero3;
      // Limits are reset before the new ones are applied, so a minimum or maximum set by the
      // previous pattern type does not carry over to a type that sets none.
      this.paramTextBox0.ResetMinValue();
      this.paramTextBox1.ResetMinValue();
      this.paramTextBox2.ResetMinValue();
      this.paramTextBox3.ResetMinValue();
      this.paramTextBox0.ResetMaxValue();
      this.paramTextBox1.ResetMaxValue();
      this.paramTextBox2.ResetMaxValue();
      this.paramTextBox3.ResetMaxValue();

      if (minValue0.HasValue)
        this.paramTextBox0.MinValue = minValue0;
      if (minValue1.HasValue)
        this.paramTextBox1.MinValue = minValue1;
      if (minValue2.HasValue)
        this.paramTextBox2.MinValue = minValue2;
      if (minValue3.HasValue)
        this.paramTextBox3.MinValue = minValue3;
      if (maxValue0.HasValue)
        this.paramTextBox0.MaxValue = maxValue0;
      if (maxValue1.HasValue)
        this.paramTextBox1.MaxValue = maxValue1;
      if (maxValue2.HasValue)
        this.paramTextBox2.MaxValue = maxValue2;
      if (maxValue3.HasValue)
        this.paramTextBox3.MaxValue = maxValue3;
    }
    /// <summary>
    /// World origin units give origin boxes the Length purpose; any other unit gives Ratio. Both
    /// boxes always share one purpose.
    /// </summary>
    private void UpdateOriginNotationPurposes()
    {
      var purpose = (this.material.OriginUnits == MaterialUnits.World) ?
        NotationPurpose.Length :
        NotationPurpose.Ratio;
      this.originXTextBox.NotationPurpose = this.originYTextBox.NotationPurpose = purpose;
    }

    /// <summary>
    /// Tells the base page which material class this page edits.
    /// </summary>
    protected internal override Type MaterialType
    {
      get { return typeof(Pattern2DMaterial); }
    }
    /// <summary>
    /// The setter casts, so assigning a material of any other class throws InvalidCastException.
    /// </summary>
    protected internal override Material Material
    {
      get { return this.material; }
      set { this.material = (Pattern2DMaterial)value; }
    }
    /// <summary>
    /// Fills all controls from the material. When the operation brings a
    /// GetPattern2DMaterialElementOperationContent, a field whose setting is not singular is shown
    /// blank instead. isPreviewing is held true for the whole call so the change handlers ignore
    /// the values assigned here.
    /// </summary>
    protected internal override void Update(GetMaterialElementOperation operation, bool updatesAll)
    {
      this.isPreviewing = true;
      // The feel is captured before the setting may overwrite material.Feel further down, so
      // feelCheckBox_Click can restore the feel the material had when the call began.
      this.InitialMaterialFeel = this.material.Feel;

      // Only the frame checkbox or the feel panel is shown, depending on the UI type; any other UI
      // type leaves both panels as they were.
      switch (this.UIType)
      {
        case MaterialUIType.Model:
          this.panelFrameIsVisible.Visibility = Visibility.Visible;
          this.panelFeel.Visibility = Visibility.Collapsed;
          break;

        case MaterialUIType.Shape:
          this.panelFrameIsVisible.Visibility = Visibility.Collapsed;
          this.panelFeel.Visibility = Visibility.Visible;
          break;
      }
      // The pen combo boxes are refilled from the model before their selected values are assigned
      // further down, so those values can match the new items.
      this.penComboBoxPen0Thickness.UpdateContents(base.Model);
      this.penComboBoxPen0DashPattern.UpdateContents(base.Model);
      this.penComboBoxPen0Color.UpdateContents(base.Model);
      this.penComboBoxPen1Thickness.UpdateContents(base.Model);
      this.penComboBoxPen1DashPattern.UpdateContents(base.Model);
      this.penComboBoxPen1Color.UpdateContents(base.Model);
      this.UpdateParameterNotationSituations();

      // setting is null when there is no operation or its content is of another type; every later
      // null test then means "fill from the material alone".
      var setParams = (operation == null) ? null : operation.Content as GetPattern2DMaterialElementOperationContent;
      var setting = setParams;

      // The pattern type is used only when there is no setting or its PatternType is singular.
      // Otherwise it is null, so SetPatternType keeps the list selection and
      // UpdateParameterControls falls back to the setting's IsNone flags.
      var patternType = object.ReferenceEquals(setting, null) ||
        setting.PatternType.IsSingular ?
        this.material.PatternType :
        null;

      // The scale radio buttons are set only when the scale is singular; otherwise neither is
      // checked here, and CreateSetElementOperationContent may then report a null scale.
      if (object.ReferenceEquals(setting, null) ||
        setting.IsWorldScale.IsSingular)
      {
        if (this.material.IsWorldScale)
          this.radioButtonScaleWorld.IsChecked = true;
        else
          this.radioButtonScaleSheet.IsChecked = true;
      }

      this.SetPatternType(patternType);
      this.UpdateParameterControls(!object.ReferenceEquals(patternType, null), setting);

      uint? pen0Thickness = null,
        pen0DashStyle = null,
        pen0Color = null,
        pen1Thickness = null,
        pen1DashStyle = null,
        pen1Color = null;
      double? param0 = null,
        param1 = null,
        param2 = null,
        param3 = null;

      // With no usable pattern type, only the pen values are filled, and only where the setting is
      // singular; the four parameters stay null, matching their disabled boxes.
      if (object.ReferenceEquals(patternType, null))
      {
        if (setting.Pen0Thickness.IsSingular)
          pen0Thickness = this.material.Pen0Thickness;
        if (setting.Pen0DashStyle.IsSingular)
          pen0DashStyle = this.material.Pen0DashStyle;
        if (setting.Pen0Color.IsSingular)
          pen0Color = this.material.Pen0Color;
        if (setting.Pen1Thickness.IsSingular)
          pen1Thickness = this.material.Pen1Thickness;
        if (setting.Pen1DashStyle.IsSingular)
          pen1DashStyle = this.material.Pen1DashStyle;
        if (setting.Pen1Color.IsSingular)
          pen1Color = this.material.Pen1Color;
      }
      else
      {
        // With a pattern type, a value is shown only when the type enables that pen attribute or
        // defines that parameter, and there is no setting or its value is singular. Example: a
        // type whose Pen1 has ThicknessIsEnabled false leaves the Pen1 thickness combo box with no
        // selection even when the material holds a thickness.
        if (patternType.Pen0 != null)
        {
          if (patternType.Pen0.ThicknessIsEnabled &&
            (object.ReferenceEquals(setting, null) || setting.Pen0Thickness.IsSingular))
            pen0Thickness = this.material.Pen0Thickness;
          if (patternType.Pen0.DashStyleIsEnabled &&
            (object.ReferenceEquals(setting, null) || setting.Pen0DashStyle.IsSingular))
            pen0DashStyle = this.material.Pen0DashStyle;
          if (patternType.Pen0.ColorIsEnabled &&
            (object.ReferenceEquals(setting, null) || setting.Pen0Color.IsSingular))
            pen0Color = this.material.Pen0Color;
        }
        if (patternType.Pen1 != null)
        {
          if (patternType.Pen1.ThicknessIsEnabled &&
            (object.ReferenceEquals(setting, null) || setting.Pen1Thickness.IsSingular))
            pen1Thickness = this.material.Pen1Thickness;
          if (patternType.Pen1.DashStyleIsEnabled &&
            (object.ReferenceEquals(setting, null) || setting.Pen1DashStyle.IsSingular))
            pen1DashStyle = this.material.Pen1DashStyle;
          if (patternType.Pen1.ColorIsEnabled &&
            (object.ReferenceEquals(setting, null) || setting.Pen1Color.IsSingular))
            pen1Color = this.material.Pen1Color;
        }
        if (patternType.Parameter0 != null &&
          (object.ReferenceEquals(setting, null) || setting.Parameter0.IsSingular))
          param0 = this.material.Parameter0;
        if (patternType.Parameter1 != null &&
          (object.ReferenceEquals(setting, null) || setting.Parameter1.IsSingular))
          param1 = this.material.Parameter1;
        if (patternType.Parameter2 != null &&
          (object.ReferenceEquals(setting, null) || setting.Parameter2.IsSingular))
          param2 = this.material.Parameter2;
        if (patternType.Parameter3 != null &&
          (object.ReferenceEquals(setting, null) || setting.Parameter3.IsSingular))
          param3 = this.material.Parameter3;
      }
      this.penComboBoxPen0Thickness.SelectedValue = pen0Thickness;
      this.penComboBoxPen0DashPattern.SelectedValue = pen0DashStyle;
      this.penComboBoxPen0Color.SelectedValue = pen0Color;
      this.penComboBoxPen1Thickness.SelectedValue = pen1Thickness;
      this.penComboBoxPen1DashPattern.SelectedValue = pen1DashStyle;
      this.penComboBoxPen1Color.SelectedValue = pen1Color;
      this.paramTextBox0.Value = param0;
      this.paramTextBox1.Value = param1;
      this.paramTextBox2.Value = param2;
      this.paramTextBox3.Value = param3;

      // A once flag is true unless the setting reports that field as plural.
      // typeListBox_SelectionChanged uses these flags to decide which fields to refill after a
      // type change, and the user-edit handlers set them back to true.
      this.oncePen0Thickness = object.ReferenceEquals(setting, null) ||
        !setting.Pen0Thickness.IsPlural;
      this.oncePen0DashStyle = object.ReferenceEquals(setting, null) ||
        !setting.Pen0DashStyle.IsPlural;
      this.oncePen0Color = object.ReferenceEquals(setting, null) ||
        !setting.Pen0Color.IsPlural;
      this.oncePen1Thickness = object.ReferenceEquals(setting, null) ||
        !setting.Pen1Thickness.IsPlural;
      this.oncePen1DashStyle = object.ReferenceEquals(setting, null) ||
        !setting.Pen1DashStyle.IsPlural;
      this.oncePen1Color = object.ReferenceEquals(setting, null) ||
        !setting.Pen1Color.IsPlural;
      this.onceParam0 = object.ReferenceEquals(setting, null) ||
        !setting.Parameter0.IsPlural;
      this.onceParam1 = object.ReferenceEquals(setting, null) ||
        !setting.Parameter1.IsPlural;
      this.onceParam2 = object.ReferenceEquals(setting, null) ||
        !setting.Parameter2.IsPlural;
      this.onceParam3 = object.ReferenceEquals(setting, null) ||
        !setting.Parameter3.IsPlural;
      // Stored for CreateSetElementOperationContent, which passes it on unchanged.
      // typeListBox_SelectionChanged forces it to true.
      this.updatesAll = updatesAll;

      if (object.ReferenceEquals(setting, null) ||
        setting.Direction.IsSingular)
      {
        this.directionTextBox.Value = this.material.Direction;
      }
      else
      {
        this.directionTextBox.Value = null;
      }

      // Checks the radio button whose Tag equals the material's units. Each Tag must hold a
      // MaterialUnits value, or the cast throws. onceOriginUnits records whether a single unit is
      // shown, and originUnits_Click reads it.
      if (object.ReferenceEquals(setting, null) ||
        setting.OriginUnits.IsSingular)
      {
        this.onceOriginUnits = true;
        foreach (RadioButton unitsButton in this.panelOriginUnits.Children)
        {
          var units = (MaterialUnits)unitsButton.Tag;
          if (units == this.material.OriginUnits)
          {
            unitsButton.IsChecked = true;
            break;
          }
        }
      }
      else
      {
        this.onceOriginUnits = false;
      }

      // The origin boxes are enabled only when the units are singular, because their purpose
      // depends on those units. Otherwise they are disabled and cleared until originUnits_Click
      // picks a unit.
      if (object.ReferenceEquals(setting, null) ||
        setting.OriginUnits.IsSingular)
      {
        this.originXTextBox.IsEnabled = this.originYTextBox.IsEnabled = true;
        this.UpdateOriginNotationPurposes();
        if (object.ReferenceEquals(setting, null) ||
          setting.OriginX.IsSingular)
          this.originXTextBox.Value = this.material.Origin.X;
        else
          this.originXTextBox.Value = default(double?);
        if (object.ReferenceEquals(setting, null) ||
          setting.OriginY.IsSingular)
          this.originYTextBox.Value = this.material.Origin.Y;
        else
          this.originYTextBox.Value = default(double?);
      }
      else
      {
        this.originXTextBox.IsEnabled = this.originYTextBox.IsEnabled = false;
        this.originXTextBox.Value = this.originYTextBox.Value = default(double?);
      }

      // With a setting, the checkbox shows the setting's Value while the material takes its
      // SingularValue. The same split applies to the feel below.
      if (object.ReferenceEquals(setting, null))
      {
        this.checkBoxFrameIsVisible.IsChecked = this.material.FrameIsVisible;
      }
      else
      {
        this.checkBoxFrameIsVisible.IsChecked = setting.FrameIsVisible.Value;
        this.material.FrameIsVisible = setting.FrameIsVisible.SingularValue;
      }
      if (object.ReferenceEquals(setting, null))
      {
        this.checkBoxFeel.IsChecked = (this.material.Feel != null);
      }
      else
      {
        this.checkBoxFeel.IsChecked = setting.HasFeel.Value;
        this.material.Feel = setting.Feel.SingularValue;
      }
      // Called directly so the feel button's enabled state follows the checkbox. Its side effect
      // on updatesFeel is overwritten on the next line.
      this.feelCheckBox_Click(this, new RoutedEventArgs());

      this.updatesFeel = updatesAll;
      this.isPreviewing = false;
    }
    /// <summary>
    /// Collects the current selections into the set operation content. The pattern type and feel
    /// are taken from the material, and everything else from the controls. A blank box or an
    /// unselected combo therefore yields null for that field, and updatesAll and updatesFeel are
    /// passed through as stored.
    /// </summary>
    protected internal override SetMaterialElementOperationContent CreateSetElementOperationContent()
    {
      var frameIsVisible = this.checkBoxFrameIsVisible.IsChecked;
      var feel = this.material.Feel;
      // Three-state result: true for world, false for sheet, and null when neither button is
      // checked, as after Update with a scale that is not singular.
      bool? isWorldScale = (this.radioButtonScaleWorld.IsChecked == true) ? true :
        (this.radioButtonScaleSheet.IsChecked == true) ? false : (bool?)null;
      Pattern2DMaterialType patternType;
      uint? pen0Thickness,
        pen0DashStyle,
        pen0Color,
        pen1Thickness,
        pen1DashStyle,
        pen1Color;
      double? param0,
        param1,
        param2,
        param3;
      double? patternDirection;
      // Stays null unless one of the unit radio buttons is checked; the loop takes the first
      // checked button's Tag.
      MaterialUnits? originUnits = null;
      double? originX;
      double? originY;

      patternType = this.material.PatternType;
      pen0Thickness = this.penComboBoxPen0Thickness.SelectedValue;
      pen0DashStyle = this.penComboBoxPen0DashPattern.SelectedValue;
      pen0Color = this.penComboBoxPen0Color.SelectedValue;
      pen1Thickness = this.penComboBoxPen1Thickness.SelectedValue;
      pen1DashStyle = this.penComboBoxPen1DashPattern.SelectedValue;
      pen1Color = this.penComboBoxPen1Color.SelectedValue;
      param0 = this.paramTextBox0.Value;
      param1 = this.paramTextBox1.Value;
      param2 = this.paramTextBox2.Value;
      param3 = this.paramTextBox3.Value;
      patternDirection = this.directionTextBox.Value;

      foreach (RadioButton unitsButton in this.panelOriginUnits.Children)
      {
        if (unitsButton.IsChecked == true)
        {
          originUnits = (MaterialUnits)unitsButton.Tag;
          break;
        }
      }

      originX = this.originXTextBox.Value;
      originY = this.originYTextBox.Value;

      return new SetPattern2DMaterialElementOperationContent(
        frameIsVisible,
        this.updatesFeel,
        feel,
        isWorldScale,
        this.updatesAll,
        patternType,
        pen0Thickness,
        pen0DashStyle,
        pen0Color,
        pen1Thickness,
        pen1DashStyle,
        pen1Color,
        param0,
        param1,
        param2,
        param3,
        patternDirection,
        originUnits,
        originX,
        originY);
    }

    /// <summary>
    /// Acts only when the chosen scale differs from the material's, so clicking the already
    /// selected button does nothing. The material converts its parameters for the new mode, and the
    /// boxes and notation situations are then refreshed to show the converted values.
    /// </summary>
    private void scaleRadioButton_Click(object sender, RoutedEventArgs e)
    {
      bool newIsWorldScale;
      var isChecked = radioButtonScaleWorld.IsChecked;
      if ((isChecked != null) && isChecked.GetValueOrDefault())
      {
        newIsWorldScale = true;
      }
      else
      {
        newIsWorldScale = false;
      }

      if (newIsWorldScale != this.material.IsWorldScale)
      {
        this.material.IsWorldScale = newIsWorldScale;
        // The argument is computed after IsWorldScale is assigned. Example: switching from world
        // to sheet makes IsWorldScale false, so ConvertParameter receives true.
        this.material.ConvertParameter(!this.material.IsWorldScale);
        this.paramTextBox0.Value = this.material.Parameter0;
        this.paramTextBox1.Value = this.material.Parameter1;
        this.paramTextBox2.Value = this.material.Parameter2;
        this.paramTextBox3.Value = this.material.Parameter3;

        UpdateParameterNotationSituations();
      }
    }
    /// <summary>
    /// Applies the newly selected pattern type to the material, reconfigures the parameter controls
    /// and refills only the fields whose once flag is true. A field left blank for a plural value
    /// therefore stays blank unless the user has since edited it. The handler returns early while
    /// Update is running.
    /// </summary>
    private void typeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (this.isPreviewing)
        return;

      // Allocated on first use and reused on later type changes.
      if (this.oldBaseParameter == null)
        this.oldBaseParameter = new Pattern2DMaterialBaseParameter();
      // The order matters: GetBaseParameter reads the material before the new type is assigned,
      // and ResetParameter receives that snapshot afterwards.
      this.material.GetBaseParameter(this.oldBaseParameter);
      this.material.PatternType = (Pattern2DMaterialType)this.typeListBox.SelectedValue;
      this.material.ResetParameter(this.oldBaseParameter);
      // The type is now set, so the setting argument is not read and a null default is passed.
      this.UpdateParameterControls(true, default(GetPattern2DMaterialElementOperationContent));

      uint? pen0Thickness = null,
        pen0DashStyle = null,
        pen0Color = null,
        pen1Thickness = null,
        pen1DashStyle = null,
        pen1Color = null;
      double? param0 = null,
        param1 = null,
        param2 = null,
        param3 = null;

      var patternType = this.material.PatternType;

      if (patternType.Pen0 != null)
      {
        if (patternType.Pen0.ThicknessIsEnabled && this.oncePen0Thickness)
          pen0Thickness = this.material.Pen0Thickness;
        if (patternType.Pen0.DashStyleIsEnabled && this.oncePen0DashStyle)
          pen0DashStyle = this.material.Pen0DashStyle;
        if (patternType.Pen0.ColorIsEnabled && this.oncePen0Color)
          pen0Color = this.material.Pen0Color;
      }
      if (patternType.Pen1 != null)
      {
        if (patternType.Pen1.ThicknessIsEnabled && this.oncePen1Thickness)
          pen1Thickness = this.material.Pen1Thickness;
        if (patternType.Pen1.DashStyleIsEnabled && this.oncePen1DashStyle)
          pen1DashStyle = this.material.Pen1DashStyle;
        if (patternType.Pen1.ColorIsEnabled && this.oncePen1Color)
          pen1Color = this.material.Pen1Color;
      }
      if (patternType.Parameter0 != null && this.onceParam0)
        param0 = this.material.Parameter0;
      if (patternType.Parameter1 != null && this.onceParam1)
        param1 = this.material.Parameter1;
      if (patternType.Parameter2 != null && this.onceParam2)
        param2 = this.material.Parameter2;
      if (patternType.Parameter3 != null && this.onceParam3)
        param3 = this.material.Parameter3;

      this.penComboBoxPen0Thickness.SelectedValue = pen0Thickness;
      this.penComboBoxPen0DashPattern.SelectedValue = pen0DashStyle;
      this.penComboBoxPen0Color.SelectedValue = pen0Color;
      this.penComboBoxPen1Thickness.SelectedValue = pen1Thickness;
      this.penComboBoxPen1DashPattern.SelectedValue = pen1DashStyle;
      this.penComboBoxPen1Color.SelectedValue = pen1Color;

      this.paramTextBox0.Value = param0;
      this.paramTextBox1.Value = param1;
      this.paramTextBox2.Value = param2;
      this.paramTextBox3.Value = param3;

      // After a type change the operation is marked to update all fields, whatever Update was
      // given.
      this.updatesAll = true;
      base.UpdatePreview();
    }
    /// <summary>
    /// Opens the type chooser on the current type. Only an accepted dialog (ShowDialog returning
    /// true) adds and selects the chosen type, and that selection runs typeListBox_SelectionChanged
    /// before the preview refresh here.
    /// </summary>
    private void otherTypeButton_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new Pattern2DMaterialTypesDialog(this.material.PatternType);

      dialog.Owner = WindowUtility.GetWindowFromVisual(this);

      var result = dialog.ShowDialog();

      if ((result != null) && result.GetValueOrDefault())
      {
        this.SetPatternType(dialog.PatternType);

        base.UpdatePreview();
      }
    }
    /// <summary>
    /// One handler serves all six pen combo boxes and finds the edited one by comparing the sender.
    /// A null selection leaves the material unchanged but still refreshes the preview, and a real
    /// selection also sets that field's once flag.
    /// </summary>
    private void penComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (this.isPreviewing)
      {
        return;
      }
      else
      {
        if (sender == this.penComboBoxPen0Thickness)
        {
          if (this.penComboBoxPen0Thickness.SelectedValue != null)
          {
            var num = this.penComboBoxPen0Thickness.SelectedValue;
            this.material.Pen0Thickness = num.Value;
            this.oncePen0Thickness = true;
          }
        }
        else if (sender == this.penComboBoxPen0DashPattern)
        {
          if (this.penComboBoxPen0DashPattern.SelectedValue != null)
          {
            var num = this.penComboBoxPen0DashPattern.SelectedValue;
            this.material.Pen0DashStyle = num.Value;
            this.oncePen0DashStyle = true;
          }
        }
        else if (sender == this.penComboBoxPen0Color)
        {
          if (this.penComboBoxPen0Color.SelectedValue != null)
          {
            var num = this.penComboBoxPen0Color.SelectedValue;
            this.material.Pen0Color = num.Value;
            this.oncePen0Color = true;
          }
        }
        else if (sender == this.penComboBoxPen1Thickness)
        {
          if (this.penComboBoxPen1Thickness.SelectedValue != null)
          {
            var num = this.penComboBoxPen1Thickness.SelectedValue;
            this.material.Pen1Thickness = num.Value;
            this.oncePen1Thickness = true;
          }
        }
        else if (sender == this.penComboBoxPen1DashPattern)
        {
          if (this.penComboBoxPen1DashPattern.SelectedValue != null)
          {
            var num = this.penComboBoxPen1DashPattern.SelectedValue;
            this.material.Pen1DashStyle = num.Value;
            this.oncePen1DashStyle = true;
          }
        }
        else if (sender == this.penComboBoxPen1Color)
        {
          if (this.penComboBoxPen1Color.SelectedValue != null)
          {
            var num = this.penComboBoxPen1Color.SelectedValue;
            this.material.Pen1Color = num.Value;
            this.oncePen1Color = true;
          }
        }
        base.UpdatePreview();
      }
    }
    /// <summary>
    /// Shared by the four parameter boxes. A cleared box (null new value) is ignored and leaves the
    /// material's value in place. Any other value is written to the matching parameter, which marks
    /// it as once for later type changes.
    /// </summary>
    private void paramTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
    {
      double value;

      if (this.isPreviewing)
        return;

      if (!e.NewValue.HasValue)
        return;

      var num = e.NewValue;
      value = num.Value;

      if (sender == this.paramTextBox0)
      {
        this.material.Parameter0 = value;
        this.onceParam0 = true;
      }
      else if (sender == this.paramTextBox1)
      {
        this.material.Parameter1 = value;
        this.onceParam1 = true;
      }
      else if (sender == this.paramTextBox2)
      {
        this.material.Parameter2 = value;
        this.onceParam2 = true;
      }
      else if (sender == this.paramTextBox3)
      {
        this.material.Parameter3 = value;
        this.onceParam3 = true;
      }
      base.UpdatePreview();
    }
    /// <summary>
    /// Reads the box's current Value rather than the event argument. A null value leaves the
    /// material's direction unchanged and skips the preview refresh.
    /// </summary>
    private void directionTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
    {

      if (!this.isPreviewing)
      {
        double? value = directionTextBox.Value;
        if (value != null)
        {
          var num = directionTextBox.Value;
          this.material.Direction = num.Value;
          base.UpdatePreview();
        }
      }
    }
    /// <summary>
    /// Applies a unit when the units were not singular, even if the click picks the unit the
    /// material already has, or when a different unit is picked. It then re-enables the origin
    /// boxes that Update disabled and switches their purpose between Length and Ratio.
    /// </summary>
    private void originUnits_Click(object sender, RoutedEventArgs e)
    {
      var radioButton = (RadioButton)sender;
      var selectedUnits = (MaterialUnits)radioButton.Tag;
      if (!this.onceOriginUnits || selectedUnits != this.material.OriginUnits)
      {
        this.material.OriginUnits = selectedUnits;
        this.onceOriginUnits = true;

        this.originXTextBox.IsEnabled = this.originYTextBox.IsEnabled = true;
        UpdateOriginNotationPurposes();
        base.UpdatePreview();
      }
    }
    /// <summary>
    /// Replaces one coordinate of the material's origin and keeps the other as it is, then assigns
    /// the vector back to Origin. A null value is ignored.
    /// </summary>
    private void originTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
    {
      Vector2 vector;
      double num;

      if (!this.isPreviewing)
      {
        double? newValue = e.NewValue;
        if (newValue != null)
        {
          vector = this.material.Origin;
          num = newValue.Value;
          if (sender == this.originXTextBox)
          {
            vector.X = num;
          }
          else if (sender == this.originYTextBox)
          {
            vector.Y = num;
          }
          this.material.Origin = vector;
          base.UpdatePreview();
        }
      }
    }
    /// <summary>
    /// An indeterminate checkbox state is treated as hidden.
    /// </summary>
    private void frameIsVisibleCheckBox_Click(object sender, RoutedEventArgs e)
    {
      material.FrameIsVisible = checkBoxFrameIsVisible.IsChecked ?? false;
      UpdatePreview();
    }
    /// <summary>
    /// Checking restores the feel captured at the start of Update, but only when the material has
    /// no feel at present. Unchecking removes the feel and disables the feel button. Either way
    /// updatesFeel is set so the operation content includes the feel.
    /// </summary>
    private void feelCheckBox_Click(object sender, RoutedEventArgs e)
    {
      if (checkBoxFeel.IsChecked ?? false)
      {
        if (material.Feel == null)
        {
          material.Feel = this.InitialMaterialFeel;
        }
        buttonFeel.IsEnabled = true;
      }
      else
      {
        material.Feel = null;
        buttonFeel.IsEnabled = false;
      }
      updatesFeel = true;
    }
    /// <summary>
    /// Edits the material's current feel in a modal dialog. On accept only updatesFeel is set:
    /// material.Feel is not reassigned here and no preview refresh is requested.
    /// </summary>
    private void feelButton_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new MaterialFeelDialog(base.Model, material.Feel);
      dialog.Owner = WindowUtility.GetWindowFromVisual(this);
      var result = dialog.ShowDialog();
      if ((result != null) && result.GetValueOrDefault())
      {
        updatesFeel = true;
      }
    }

    // フィールド
    private Pattern2DMaterial material;
    /// <summary>
    /// A once flag is true when its field holds a value that applies as a whole, either because
    /// Update found it not plural or because the user edited it. typeListBox_SelectionChanged
    /// refills only those fields.
    /// </summary>
    private bool oncePen0Thickness;
    private bool oncePen0DashStyle;
    private bool oncePen0Color;
    private bool oncePen1Thickness;
    private bool oncePen1DashStyle;
    private bool oncePen1Color;
    private bool onceParam0;
    private bool onceParam1;
    private bool onceParam2;
    private bool onceParam3;
    /// <summary>
    /// True once a single origin unit is shown or chosen; while false, originUnits_Click applies
    /// any unit clicked.
    /// </summary>
    private bool onceOriginUnits;
    /// <summary>
    /// Passed into the operation content; it comes from Update's argument and becomes true after a
    /// pattern type change.
    /// </summary>
    private bool updatesAll;
    /// <summary>
    /// Starts from Update's updatesAll and becomes true after any feel checkbox click or accepted
    /// feel dialog.
    /// </summary>
    private bool updatesFeel;
    /// <summary>
    /// True only during Update; the selection and value handlers return early while it is set, so
    /// filling controls from code is not taken as a user edit.
    /// </summary>
    private bool isPreviewing;
    /// <summary>
    /// Snapshot buffer for GetBaseParameter and ResetParameter when the pattern type changes.
    /// </summary>
    private Pattern2DMaterialBaseParameter oldBaseParameter;

    ///<summary>
    ///パターンタイプ表示用
    ///</summary>
    sealed class PatternTypeView : System.ComponentModel.INotifyPropertyChanged
    {
      /// <summary>
      /// The setter raises the change notification, so a view created here notifies any handlers
      /// already attached.
      /// </summary>
      public PatternTypeView(Pattern2DMaterialType patternType)
      {
        this.PatternType = patternType;
      }

      public Pattern2DMaterialType PatternType
      {
        get
        {
          return this.patternType;
        }
        set
        {
          this.patternType = value;
          RaiseChanged();
        }
      }


      /// <summary>
      /// Fixed preview edge length; Transform and Brush both derive from it.
      /// </summary>
      public double Size
      {
        get { return 70; }
      }
      /// <summary>
      /// Mirrors the preview vertically about the centre of the square. Example: with Size 70 the
      /// centre is (35, 35), so a point at y = 10 maps to y = 60.
      /// </summary>
      public System.Windows.Media.Transform Transform
      {
        get
        {
          return new System.Windows.Media.ScaleTransform(1, -1, this.Size / 2, this.Size / 2);
        }
      }
      /// <summary>
      /// A new preview brush is built on every read from the pattern type at Size by Size. The
      /// property returns null when the type gives no brush, and otherwise the first of the brushes
      /// it holds.
      /// </summary>
      public System.Windows.Media.Brush Brush
      {
        get
        {
          var size = new Size(this.Size, this.Size);
          var elementBrush = this.PatternType.CreatePreviewBrush(size);
          if (elementBrush == null)
            return null;
          return elementBrush.Brushes.First();
        }
      }

      private Pattern2DMaterialType patternType;
      #region INotifyPropertyChanged メンバ

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      #endregion

      /// <summary>
      /// A null property name tells WPF bindings that every property has changed, so Brush and
      /// Transform are re-read along with PatternType.
      /// </summary>
      private void RaiseChanged()
      {
        var handler = this.PropertyChanged;
        if (handler == null)
          return;
        handler(this, new System.ComponentModel.PropertyChangedEventArgs(null));
      }
    }
  }
}
