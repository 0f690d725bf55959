/*
 * Combo box for pen thickness that reads and writes a single value. When CommandSupportType is
 * set, the value is the entry named by ValueName in the resolved command parameter. Otherwise it
 * is the PenThickness of the base class's ElementParameter. UpdateState copies that value into the
 * selection, and SelectionChanged writes a user's pick back to the same place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.CommandCollections;
using CyteNo.TrendX.VisualModel.UiObjects;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class InputPenThicknessComboBox : CommandPenThicknessComboBox
	{
		private Type commandSupportType;
		private Type commandParameterType;
		private string valueName;
		/// <summary>
		/// Defaults to true, so UpdateContents calls SetupUsesRegularPen unless a user of the
		/// control turns it off.
		/// </summary>
		private bool regularPenEnabled = true;

		public InputPenThicknessComboBox()
		{
			Loaded += this_Loaded;
			SelectionChanged += this_SelectionChanged;
		}

		public new Type CommandSupportType
		{
			get
			{
				return commandSupportType;
			}
			set
			{
				commandSupportType = value;
			}
		}

		public Type CommandParameterType
		{
			get
			{
				return commandParameterType;
			}
			set
			{
				commandParameterType = value;
			}
		}

		public string ValueName
		{
			get
			{
				return valueName;
			}
			set
			{
				valueName = value;
			}
		}

		public bool EnablesRegulatPen
		{
			get
			{
				return regularPenEnabled;
			}
			set
			{
				regularPenEnabled = value;
			}
		}

		/// <summary>
		/// Null when CommandSupportType is unset; otherwise the cast throws InvalidCastException if
		/// the returned parameter does not implement IPenCommandParameter.
		/// </summary>
		private IPenCommandParameter CommandParameter
		{
			get
			{
				if (CommandSupportType == null)
				{
					return null;
				}
				else
				{
					var commandSupport = CommandManager.GetSupport(CommandSupportType);
					return (IPenCommandParameter)commandSupport.GetParameter(CommandParameterType);
				}
			}
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();

			if (EnablesRegulatPen)
			{
				var commandSupport = CommandSupport;
				var parameter = (commandSupport.ElementParameter);
				SetupUsesRegularPen(parameter, "Thickness");
			}
		}

		protected override void UpdateState()
		{
			base.UpdateState();

			// Leaves the selection alone while the control holds keyboard focus, so a state
			// refresh does not replace a value the user is choosing.
			if (IsKeyboardFocusWithin)
			{
				return;
			}

			uint t;

			var commandParameter = CommandParameter;

			if (commandParameter == null)
			{
				var parameter = CommandSupport.ElementParameter;
				t = parameter.PenThickness;
			}
			else
			{
				t = commandParameter.GetValue(ValueName);
			}

			SelectedValue = t;
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			var toolTip = new SuperToolTip();
			toolTip.Title = "太さ";
			toolTip.Image = ResourceAccessHelper.GetResourceImageSource(GetType(), "Images/SetPenThicknessToolTip.png");
			toolTip.Content = "ペンや図形の線の太さを指定します。";
			ToolTip = toolTip;
		}

		private void this_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			// Selection changes made by the control itself are not written back to the parameter.
			if (IsChangingInternally)
			{
				return;
			}

			var selectedValue = SelectedValue;

			if (!selectedValue.HasValue)
			{
				return;
			}

			var penThickness = selectedValue.Value;

			var parameter = CommandParameter;

			// This is the same fallback as in UpdateState, so the value read and the value written
			// always refer to the same place.
			if (parameter == null)
			{
				CommandSupport.ElementParameter.PenThickness = penThickness;
			}
			else
			{
				parameter.SetValue(ValueName, penThickness);
			}
		}
	}
}
