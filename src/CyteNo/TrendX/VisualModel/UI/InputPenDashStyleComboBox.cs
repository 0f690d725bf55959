/*
 * A pen dash-style combo box that reads and writes a dash style in one of two places. When
 * CommandSupportType is set, it uses the ValueName entry of the pen parameter that CommandManager
 * returns. Otherwise it uses PenDashStyle on the element parameter of CommandSupport. UpdateState
 * copies the style into the box, and the SelectionChanged handler writes a user's choice straight
 * back, with no model edit around it. The tooltip is created once the control has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class InputPenDashStyleComboBox : CommandPenDashStyleComboBox
	{
		private Type m_commandSupportType;
		private Type m_commandParameterType;
		private string m_valueName;
		/// <summary>
		/// True by default, so the regular-pen option is set up in UpdateContents unless a user of
		/// the control disables it.
		/// </summary>
		private bool m_enablesRegulatPen = true;

		public InputPenDashStyleComboBox()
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
		/// Resolved anew on each access. It yields null if CommandSupportType is unset, and the
		/// cast throws for a parameter that is not an IPenCommandParameter.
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

			uint dashStyle;
			// this_SelectionChanged makes the same parameter-or-element choice, so the value shown
			// here is the one later overwritten.
			IPenCommandParameter penParameter = CommandParameter;
			if( penParameter != null )
			{
				dashStyle = penParameter.GetValue( ValueName );
			}
			else
			{
				dashStyle = CommandSupport.ElementParameter.PenDashStyle;
			}

			SelectedValue = dashStyle;
		}

		private void this_Loaded( object sender, RoutedEventArgs e )
		{
			SuperToolTip toolTip = new SuperToolTip();
			toolTip.Title = ToolStrings.ChangePenDashStyle;
			toolTip.Image = Controls.ResourceAccessHelper.GetResourceImageSource( GetType(), "Dash.png" );
			toolTip.Content = ToolStrings.ChangePenDashStyleMessage;
			ToolTip = toolTip;
		}

		private void this_SelectionChanged( object sender, SelectionChangedEventArgs args )
		{
			if( IsChangingInternally )
			{
				return;
			}

			uint? value = SelectedValue;
			// A cleared selection writes nothing to either target.
			if( value.HasValue )
			{
				uint dashStyle = value.Value;

				IPenCommandParameter penParameter = CommandParameter;
				if( penParameter != null )
				{
					penParameter.SetValue( ValueName, dashStyle );
				}
				else
				{
					CommandSupport.ElementParameter.PenDashStyle = dashStyle;
				}
			}
		}
	}
}
