/*
 * Ribbon control that binds the angle, size and marker type editors two-way to the current
 * command's Marker2DCommandParameter, so each edit goes straight into that parameter. Each
 * UpdateContents call rebinds the editors to whatever parameter the command holds at that moment.
 * When the command has no such parameter, the editors are disabled and their bindings are cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows.Data;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Data.NotationManager.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	public class InputMarkerAngleSizeRibbonBar : MarkerAngleSizeRibbonBar
	{
		public InputMarkerAngleSizeRibbonBar() : base(false) { }

		private void UpdateBindingAndEnabled()
		{
			CommandSupport2D s = this.Command.GetSupport<CommandSupport2D>();
			Marker2DCommandParameter p = s.GetParameter<Marker2DCommandParameter>();
			if (p == null)
			{
				this.angleTextBox.IsEnabled = false;
				this.sizeTextBox.IsEnabled = false;
				this.nullableAngleTextBox.IsEnabled = false;
				this.nullableSizeTextBox.IsEnabled = false;
				this.markerTypeComboBox.IsEnabled = false;
				// Clearing the bindings cuts the link to a parameter from an earlier command, so
				// the disabled editors can no longer write into it.
				BindingOperations.ClearBinding(this.nullableAngleTextBox, NullableNotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.nullableSizeTextBox, NullableNotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.angleTextBox, NotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.sizeTextBox, NotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.markerTypeComboBox, MarkerTypeComboBox.SelectedValueProperty);
				return;
			}
			this.angleTextBox.IsEnabled = true;
			this.sizeTextBox.IsEnabled = true;
			this.nullableAngleTextBox.IsEnabled = true;
			this.nullableSizeTextBox.IsEnabled = true;
			this.markerTypeComboBox.IsEnabled = true;
			Binding b;

			b = new Binding("Angle");
			b.Source = p;
			b.Mode = BindingMode.TwoWay;
			this.angleTextBox.SetBinding(NotationValueTextBox.ValueProperty, b);
			// One Binding object serves both the plain and the nullable text box. Each SetBinding
			// makes its own binding expression, so both editors read and write Angle
			// independently.
			this.nullableAngleTextBox.SetBinding(NullableNotationValueTextBox.ValueProperty, b);

			b = new Binding("Scale");
			b.Source = p;
			b.Mode = BindingMode.TwoWay;
			this.sizeTextBox.SetBinding(NotationValueTextBox.ValueProperty, b);
			this.nullableSizeTextBox.SetBinding(NullableNotationValueTextBox.ValueProperty, b);

			// Type is bound to the combo box's SelectedValue, which binds two-way to the inner
			// list of marker types.
			b = new Binding("Type");
			b.Source = p;
			b.Mode = BindingMode.TwoWay;
			this.markerTypeComboBox.SetBinding(MarkerTypeComboBox.SelectedValueProperty, b);
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();
			this.UpdateBindingAndEnabled();
		}
	}
}
