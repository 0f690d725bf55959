/*
 * Combo box that edits the layer and purpose of the command support's element parameter. A state
 * refresh copies the parameter into the control. A user change to purpose or selection is written
 * back to the parameter unless IsChangingInternally marks it as a refresh. A side button runs the
 * command manager's get-layer-from-element factory, and it is offered only when that factory
 * exists.
 */
using System.Windows;
using System.Windows.Controls;

using GuiQ = XamlGeneratedNamespace.GeneratedInternalTypeHelper;

using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class InputLayerComboBox : CommandLayerComboBox
	{
		public InputLayerComboBox()
		{
			Loaded += this_Loaded;
			PurposeChanged += this_PurposeChanged;
			SelectionChanged += this_SelectionChanged;
			GetFromElementButtonClick += this_GetFromElementButtonClick;
		}

		protected override void UpdateContents()
		{
			base.UpdateContents();
			GetFromElementButtonIsAvailable = CommandManager.GetLayerFromElementCommandFactory != null;
		}

		protected override void UpdateState()
		{
			base.UpdateState();
			// While the control has keyboard focus its values are left as they are.
			if(IsKeyboardFocusWithin)
			{
				return;
			}
			var parameter = CommandSupport.ElementParameter;
			Purpose = parameter.LayerPurpose;
			SelectedValue = parameter.Layer;
			// A non-success error on the parameter is passed to the command manager; Success
			// leaves the manager's current message unchanged.
			if(parameter.ErrorMessage != StandardCommandErrorMessage.Success)
			{
				CommandManager.StandardErrorMessage = parameter.ErrorMessage;
			}
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			var type = GetType();

			ToolTip = new SuperToolTip()
			{
				Title = GuiQ.Get("GuiText_LayerAttributes", 16),
				Image = ResourceAccessHelper.GetResourceImageSource(type, GuiQ.Get("GuiImage_LayerAttributes", 16)),
				Content = GuiQ.Get("GuiQ_TrendX_Controls_LayerAttributesTip_L1", 16)
			};
			GetFromElementToolTip = new SuperToolTip()
			{
				Title = GuiQ.Get("GuiText_LayerGetFromElement", 16),
				Image = ResourceAccessHelper.GetResourceImageSource(type, GuiQ.Get("GuiImage_LayerGetFromElement", 16)),
				Content = GuiQ.Get("GuiQ_TrendX_Controls_LayerGetFromElementTip_L1", 16)
			};
		}

		private void this_PurposeChanged(object sender, LayerPurposeChangedEventArgs e)
		{
			// The loop runs at most once, acting as a guard; a null purpose is ignored, so
			// clearing the purpose does not change the parameter.
			while(!IsChangingInternally)
			{
				var purpose = e.Purpose;
				if(!purpose.HasValue)
				{
					break;
				}
				var support = CommandSupport;
				var parameter = support.ElementParameter;
				parameter.LayerPurpose = purpose.Value;
				break;
			}
		}

		private void this_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			// Same pattern for the layer: a cleared selection leaves the parameter's layer
			// unchanged.
			while(!IsChangingInternally)
			{
				var layer = SelectedValue;
				if(!layer.HasValue)
				{
					break;
				}
				var support = CommandSupport;
				var parameter = support.ElementParameter;
				parameter.Layer = layer.Value;
				break;
			}
		}

		private void this_GetFromElementButtonClick(object sender, RoutedEventArgs e)
		{
			while(true)
			{
				var factory = CommandManager.GetLayerFromElementCommandFactory;
				if(factory == null)
				{
					break;
				}
				// Runs the factory with a null argument against the view's control, using the
				// default behaviour.
				factory.Execute(null, View.Control, CommandBehavior.Default);
				break;
			}
		}
	}
}
