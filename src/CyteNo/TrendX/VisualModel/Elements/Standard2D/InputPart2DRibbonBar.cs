/*
 * Holds the settings for new parts in the shared CommandSupport2D.PartParameter instead of editing
 * existing elements. The value-changed handlers write the layer flag, scale and angle into that
 * parameter, and UpdateState reads them back into the controls. The static EnablesCreatesPart
 * seeds each instance's CreatesPart when it is constructed. With CreatesPart false the bar shows
 * only one uniform scale, disabling the other controls when EnablesCreatesPart is true and
 * collapsing them when it is false. The action button only sends SelectPartCommandMessage to the
 * command manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class InputPart2DRibbonBar : Part2DRibbonBar
	{
		public static readonly CommandMessage SelectPartCommandMessage;
		private static Boolean createsPart = true;
		/// <summary>
		/// Copied from the static setting at construction, so later changes to EnablesCreatesPart
		/// don't reach bars that already exist.
		/// </summary>
		private Boolean part = InputPart2DRibbonBar.EnablesCreatesPart;

		public InputPart2DRibbonBar()
		{
			this.ActionButton.Click += new RoutedEventHandler(this.partButton_Click);
			this.ModeToggleButton.Click += new RoutedEventHandler(this.layerIsEnabledButton_Click);
			this.PrimaryValueTextBox.ValueChanged += new ValueChangedEventHandler<Double?>(this.scaleTextBox_ValueChanged);
			this.SecondaryValueTextBox.ValueChanged += new ValueChangedEventHandler<Double?>(this.scaleTextBox_ValueChanged);
			this.TertiaryValueTextBox.ValueChanged += new ValueChangedEventHandler<Double?>(this.angleTextBox_ValueChanged);
		}
		public static Boolean EnablesCreatesPart
		{
			get
			{
				return InputPart2DRibbonBar.createsPart;
			}
			set
			{
				InputPart2DRibbonBar.createsPart = value;
			}
		}
		public Boolean CreatesPart
		{
			get
			{
				return this.part;
			}
			set
			{
				this.part = value;
			}
		}
		protected override void UpdateState()
		{
			Part2DCommandParameter p;

			base.UpdateState();
			p = this.CommandSupport2D.PartParameter;
			if (this.CreatesPart)
			{
				// Chained assignment enables all three controls, which the branch below disables
				// when CreatesPart was false on an earlier call.
				this.ModeToggleButton.IsEnabled = this.SecondaryValueTextBox.IsEnabled = this.TertiaryValueTextBox.IsEnabled = true;
				if (!this.ModeToggleButton.IsKeyboardFocusWithin)
					this.ModeToggleButton.IsChecked = p.LayerIsEnabled;
				if (!this.PrimaryValueTextBox.IsKeyboardFocusWithin)
					this.PrimaryValueTextBox.Value = p.Scale.X;
				if (!this.SecondaryValueTextBox.IsKeyboardFocusWithin)
					this.SecondaryValueTextBox.Value = p.Scale.Y;
				if (!this.TertiaryValueTextBox.IsKeyboardFocusWithin)
					this.TertiaryValueTextBox.Value = p.Angle;
				return;
			}
			if (InputPart2DRibbonBar.EnablesCreatesPart)
			{
				this.ModeToggleButton.IsEnabled = this.SecondaryValueTextBox.IsEnabled = this.TertiaryValueTextBox.IsEnabled = false;
			}
			else
			{
				this.ModeToggleButton.Visibility = this.SecondaryValueTextBox.Visibility = this.CaptionTextBlock.Visibility = this.TertiaryValueTextBox.Visibility = Visibility.Collapsed;
				this.PrimaryValueTextBox.ToolTip = new SuperToolTip { Title = Properties.Resources.InputPart2DRibbonBar_UpdateState, Content = Properties.Resources.InputPart2DRibbonBar_UpdateState};
			}
			// Without part creation the fields show fixed defaults: toggle off, both scale boxes
			// showing Scale.X, and angle 0.
			if (!this.ModeToggleButton.IsKeyboardFocusWithin)
				this.ModeToggleButton.IsChecked = false;
			if (!this.PrimaryValueTextBox.IsKeyboardFocusWithin)
				this.PrimaryValueTextBox.Value = p.Scale.X;
			if (!this.SecondaryValueTextBox.IsKeyboardFocusWithin)
				this.SecondaryValueTextBox.Value = p.Scale.X;
			if (this.TertiaryValueTextBox.IsKeyboardFocusWithin)
				return;
			this.TertiaryValueTextBox.Value = 0D;
		}

		#region Event

		private void partButton_Click(Object sender, RoutedEventArgs e)
		{
			this.CommandManager.InvokeMessage(InputPart2DRibbonBar.SelectPartCommandMessage);
		}
		private void layerIsEnabledButton_Click(Object sender, RoutedEventArgs e)
		{
			if (this.IsChangingInternally)
				return;
			Part2DCommandParameter p;
			Boolean? is_enabled;

			p = this.CommandSupport2D.PartParameter;
			is_enabled = this.ModeToggleButton.IsChecked;
			// An indeterminate (null) check state is stored as false.
			p.LayerIsEnabled = is_enabled.HasValue && is_enabled.Value;
		}
		private void scaleTextBox_ValueChanged(Object sender, ValueChangedEventArgs<Double?> e)
		{
			if (this.IsChangingInternally)
				return;
			Part2DCommandParameter p;
			Vector2 v;

			p = this.CommandSupport2D.PartParameter;
			v = p.Scale;
			// An empty box counts as 1, and when CreatesPart is false Y is forced to X; e.g. X 2
			// with Y empty gives (2,1) when creating parts and (2,2) otherwise.
			v.X = this.PrimaryValueTextBox.Value ?? 1D;
			v.Y = this.SecondaryValueTextBox.Value ?? 1D;
			if (!this.CreatesPart)
				v.Y = v.X;
			// The changed vector is written back through the Scale setter.
			p.Scale = v;
		}
		private void angleTextBox_ValueChanged(Object sender, ValueChangedEventArgs<Double?> e)
		{
			if (this.IsChangingInternally)
				return;
			// An empty angle box stores 0.
			this.CommandSupport2D.PartParameter.Angle = this.TertiaryValueTextBox.Value ?? 0;
		}
		
		#endregion

		static InputPart2DRibbonBar()
		{
			InputPart2DRibbonBar.SelectPartCommandMessage = CommandMessage.Select;
		}
	}
}
