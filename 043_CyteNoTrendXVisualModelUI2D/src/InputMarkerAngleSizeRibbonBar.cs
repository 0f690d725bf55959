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
				this.scaleTextBox.IsEnabled = false;
				this.angleComboBox.IsEnabled = false;
				this.scaleComboBox.IsEnabled = false;
				this.markerComboBox.IsEnabled = false;
				BindingOperations.ClearBinding(this.angleComboBox, NullableNotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.scaleComboBox, NullableNotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.angleTextBox, NotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.scaleTextBox, NotationValueTextBox.ValueProperty);
				BindingOperations.ClearBinding(this.markerComboBox, MarkerTypeComboBox.SelectedValueProperty);
				return;
			}
			this.angleTextBox.IsEnabled = true;
			this.scaleTextBox.IsEnabled = true;
			this.angleComboBox.IsEnabled = true;
			this.scaleComboBox.IsEnabled = true;
			this.markerComboBox.IsEnabled = true;
			Binding b;

			b = new Binding("Scale");
			b.Source = p;
			b.Mode = BindingMode.TwoWay;
			this.angleTextBox.SetBinding(NotationValueTextBox.ValueProperty, b);
			this.angleComboBox.SetBinding(NullableNotationValueTextBox.ValueProperty, b);

			b = new Binding("Scale");
			b.Source = p;
			b.Mode = BindingMode.TwoWay;
			this.scaleTextBox.SetBinding(NotationValueTextBox.ValueProperty, b);
			this.scaleComboBox.SetBinding(NullableNotationValueTextBox.ValueProperty, b);

			b = new Binding("Type");
			b.Source = p;
			b.Mode = BindingMode.TwoWay;
			this.markerComboBox.SetBinding(MarkerTypeComboBox.SelectedValueProperty, b);
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();
			this.UpdateBindingAndEnabled();
		}
	}
}
