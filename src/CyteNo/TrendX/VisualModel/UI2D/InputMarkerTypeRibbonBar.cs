/*
 * Ribbon control that keeps a marker combo box in step with the MarkerType of the current
 * command's Dot2DCommandParameter. UpdateState copies the parameter's value into the box, and a
 * user selection writes back to the parameter.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	public sealed class InputMarkerTypeRibbonBar : MarkerTypeRibbonBar
	{
		public InputMarkerTypeRibbonBar()
		{
			this.markerComboBox.SelectionChanged += new SelectionChangedEventHandler(markerComboBox_SelectionChanged);
		}

		private void UpdateSelectedValue()
		{
			// Left alone while the box has keyboard focus, so a choice in progress is kept.
			if (this.markerComboBox.IsKeyboardFocusWithin)
			{
				return;
			}
			CommandSupport2D s = this.Command.GetSupport<CommandSupport2D>();
			Dot2DCommandParameter p = s.GetParameter<Dot2DCommandParameter>();
			this.markerComboBox.SelectedValue = p.MarkerType;
		}

		protected override void UpdateState()
		{
			this.UpdateSelectedValue();
		}

		private void markerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.IsChangingInternally)
			{
				return;
			}
			CommandSupport2D s = this.Command.GetSupport<CommandSupport2D>();
			Dot2DCommandParameter p = s.GetParameter<Dot2DCommandParameter>();
			// A cleared selection falls back to Dot, so this handler never writes null.
			p.MarkerType = this.markerComboBox.SelectedValue ?? MarkerType.Dot;
		}
	}
}
