/*
 * A pen-color combo box that reads and writes a color in one of two places. If CommandSupportType
 * is set, it uses the entry named ValueName in the pen parameter that CommandManager returns.
 * Otherwise it uses PenColor on the element parameter of CommandSupport. UpdateState copies the
 * color into the box, and the SelectionChanged handler writes the user's choice straight back
 * without opening a model edit. The tooltip is built on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class InputPenColorComboBox : CommandPenColorComboBox
	{
		private Type m_commandSupportType;
		private Type m_commandParameterType;
		private string m_valueName;
		/// <summary>
		/// Defaults to true, so UpdateContents sets up the regular-pen option unless a user of the
		/// control turns it off.
		/// </summary>
		private bool m_enablesRegulatPen = true;

		public InputPenColorComboBox()
		{
			Loaded += this_Loaded;
			SelectionChanged += this_SelectionChanged;
		}

		public Type CommandSupportType
		{
			get { return m_commandSupportType; }
			set { m_commandSupportType = value; }
		}

		public Type CommandParameterType
		{
			get { return m_commandParameterType; }
			set { m_commandParameterType = value; }
		}

		public string ValueName
		{
			get { return m_valueName; }
			set { m_valueName = value; }
		}

		public bool EnablesRegulatPen
		{
			get { return m_enablesRegulatPen; }
			set { m_enablesRegulatPen = value; }
		}

		/// <summary>
		/// Looked up again on every access. It returns null when CommandSupportType is unset, and
		/// the cast throws if the returned parameter is not an IPenCommandParameter.
		/// </summary>
		private IPenCommandParameter CommandParameter
		{
			get
			{
				if( CommandSupportType == null )
				{
					return null;
				}

				CommandSupportBase support = CommandManager.GetSupport( CommandSupportType );
				return (IPenCommandParameter)support.GetParameter( CommandParameterType );
			}
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();

			if( EnablesRegulatPen )
			{
				ElementCommandParameter regularPen = CommandSupport.ElementParameter;
				SetupUsesRegularPen( regularPen, "" );
			}
		}

		protected override void UpdateState()
		{
			base.UpdateState();

			// コンボボックスにフォーカスがある場合は変更しない。（編集中のため）
			if( IsKeyboardFocusWithin )
			{
				return;
			}

			uint color;
			// The same parameter-or-element choice is made in this_SelectionChanged, so reading
			// and writing always target the same value.
			IPenCommandParameter penParameter = CommandParameter;
			if( penParameter != null )
			{
				color = penParameter.GetValue( ValueName );
			}
			else
			{
				color = CommandSupport.ElementParameter.PenColor;
			}

			SelectedValue = color;
		}

		private void this_Loaded( object sender, RoutedEventArgs e )
		{
			SuperToolTip toolTip = new SuperToolTip();
			toolTip.Title = ToolStrings.ChangePenColor;
			toolTip.Image = Controls.ResourceAccessHelper.GetResourceImageSource( GetType(), "Color.png" );
			toolTip.Content = ToolStrings.ChangePenColorMessage;
			ToolTip = toolTip;
		}

		private void this_SelectionChanged( object sender, SelectionChangedEventArgs args )
		{
			if( IsChangingInternally )
			{
				return;
			}

			uint? value = SelectedValue;
			// An empty selection leaves both the parameter and the element color untouched.
			if( value.HasValue )
			{
				uint number = value.Value;

				IPenCommandParameter penParameter = CommandParameter;
				if( penParameter != null )
				{
					penParameter.SetValue( ValueName, number );
				}
				else
				{
					CommandSupport.ElementParameter.PenColor = number;
				}
			}
		}
	}
}
