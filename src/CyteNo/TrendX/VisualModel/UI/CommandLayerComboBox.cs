/*
 * Base layer combo box that connects to a view's command system. On Loaded it registers itself
 * with the view control's contents and state managers. UpdateContents(ViewControl) must run before
 * the other members are used, because it stores the view that CommandManager and CommandSupport
 * are read from. Both IStateUI hooks run the overridable steps with IsChangingInternally set, so
 * subclass handlers can tell refreshes apart from user changes.
 */
using System.Windows;
using System.Windows.Controls;

using GuiQ = XamlGeneratedNamespace.GeneratedInternalTypeHelper;

using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public class CommandLayerComboBox : LayerComboBox, IStateUI
	{
		private View view;

		public CommandLayerComboBox()
		{
			Loaded += this_Loaded;
		}

		protected View View => view;

		protected CommandManager CommandManager => View.CommandManager;

		protected CommandSupport CommandSupport => CommandManager.GetSupport<CommandSupport>();

		/// <summary>
		/// True while this class pushes state into the control; subclasses check it so their own
		/// refreshes don't loop back as edits.
		/// </summary>
		protected bool IsChangingInternally
		{
			get;
			set;
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			UIContentsManager.SetUIContents(this, ViewControl.UIContents);
			UIStateManager.SetUIState(this, ViewControl.UIState);
		}

		protected virtual void UpdateContents()
		{
			var parameter = CommandSupport.ElementParameter;
			SetupUsesRegularPen(parameter, GuiQ.Get("TrendX_Controls_CommandLayerComboBox_TooltipL1", 2));
		}

		protected virtual void UpdateState()
		{
		}

		void IStateUI.UpdateContents(ViewControl viewControl)
		{
			UpdateContents(viewControl.Model);
			view = viewControl.View;

			if (CommandManager != null)
			{
				// The flag is reset in finally so that an exception during the update cannot leave
				// later user changes suppressed.
				IsChangingInternally = true;
				try
				{
					UpdateContents();
				}
				finally
				{
					IsChangingInternally = false;
				}
			}
		}

		bool IStateUI.UpdateState(ViewControl viewControl)
		{
			if (CommandManager != null)
			{
				IsChangingInternally = true;
				try
				{
					UpdateState();
				}
				finally
				{
					IsChangingInternally = false;
				}
			}
			return true;
		}
	}
}
