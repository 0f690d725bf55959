/*
 * Keeps the ribbon bar's single item matched to the model state. When the model has selections,
 * the bar hosts an EditLayerComboBox; otherwise it hosts an InputLayerComboBox with its
 * get-from-element button shown. UpdateState compares the type of the current first item with the
 * wanted type and rebuilds the item only when they differ.
 */
using System;
using System.Reflection;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
  /// <summary> 入力/編集レイヤー・リボンバーを表すクラス。</summary>
  public sealed partial class InputEditLayerRibbonBar : LayerRibbonBar
  {
    public InputEditLayerRibbonBar()
    {
      InitializeComponent();
    }

    protected override void UpdateState()
    {
      base.UpdateState();
      object element = this.Items.Count == 0 ? null : this.Items[0];
      Type type = element == null ? null : element.GetType();
      Type comboBoxType = typeof(EditLayerComboBox);
      bool hitTestCheckBoxIsEnabled = false;
      if (!(this.Model != null && this.Model.HasSelections(false)))
      {
        comboBoxType = typeof(InputLayerComboBox);
        hitTestCheckBoxIsEnabled = true;
      }
      // Rebuilding only on a type change keeps the existing combo box, and its state, across
      // repeated updates.
      if (type != comboBoxType)
      {
        this.Items.Clear();
        // The chosen type must have a public parameterless constructor and derive from
        // LayerComboBox, or the Invoke or the cast fails.
        var constructorInfo = comboBoxType.GetConstructor(BindingFlags.Public | BindingFlags.Instance,
          null, Type.EmptyTypes, null);
        var comboBox = (LayerComboBox)constructorInfo.Invoke(null);
        comboBox.UsesRegularPenIsEnabled = true;
        comboBox.StyleSettingIsEnabled = true;
        comboBox.GetFromElementButtonIsVisible = hitTestCheckBoxIsEnabled;
        var orientation = this.Orientation;
        // Width is set only when the combo box is created, so a later orientation change alone
        // does not resize it.
        if (orientation == Orientation.Vertical)
        {
          comboBox.Width = 200;
        }
        this.Items.Add(comboBox);
      }
    }
  }
}
