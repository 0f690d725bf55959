/*
 * Combo box that moves elements of the model's main block onto the layer the user picks, and
 * otherwise mirrors the command support's selected layer and purpose. A user selection runs an
 * edit transaction over the element tree. Refreshes go through UpdateSelection with
 * IsChangingInternally set, so the selection handler ignores them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GuiQ = XamlGeneratedNamespace.GeneratedInternalTypeHelper;

using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class EditLayerComboBox : CommandLayerComboBox
	{
		public EditLayerComboBox()
		{
			ToolTip = new SuperToolTip()
			{
				Title = GuiQ.Get("GuiText_LayerAttributes", 6),
				Image = ResourceAccessHelper.GetResourceImageSource(GetType(), GuiQ.Get("GuiImage_LayerAttributes", 6)),
				Content = GuiQ.Get("TrendX_Controls_EditLayerComboBox_ToolTipL1", 6)
			};
			PurposeChanged += this_PurposeChanged;
			SelectionChanged += this_SelectionChanged;
		}

		/// <summary>
		/// Shows the support's selected purpose, or Edit when none is set, then its selected layer;
		/// the loop runs at most once.
		/// </summary>
		private void UpdateSelection()
		{
			var support = CommandSupport;
			var purpose = support.SelectedLayerPurpose.Value;
			while(purpose.HasValue)
			{
				Purpose = support.SelectedLayerPurpose.Value;
				break;
			}
			if(!purpose.HasValue)
			{
				Purpose = new LayerPurpose?(LayerPurpose.Edit);
			}
			SelectedValue = support.SelectedLayer.Value;
		}

		protected override void UpdateState()
		{
			base.UpdateState();
			// While the control has keyboard focus the selection is left alone, so a state refresh
			// cannot overwrite a choice in progress.
			while(IsKeyboardFocusWithin)
			{
				return;
			}
			UpdateSelection();
		}

		private void this_PurposeChanged(object sender, LayerPurposeChangedEventArgs e)
		{
			while(true)
			{
				var support = CommandSupport;
				SelectedValue = support.SelectedLayer.Value;
				break;
			}
		}

		private void this_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			// Skips changes made by UpdateSelection.
			if(IsChangingInternally)
			{
				return;
			}
			var selectedLayer = SelectedValue;
			if(!selectedLayer.HasValue)
			{
				return;
			}
			var layer = selectedLayer.Value;
			var layerItem = Model.LayerMap[layer];
			// A layer missing from the map counts as visible; for a hidden layer the edit is also
			// wrapped in BeginUpdate/EndUpdate.
			var isVisible = layerItem == null || layerItem.IsVisible;
			if(!isVisible)
			{
				Model.BeginUpdate();
			}
			Model.BeginEdit(GuiQ.Get("TrendX_Controls_EditLayerComboBox_PerformingOperationText", 0));
			try
			{
				try
				{
					Func<Element, ElementOperation, OperationElementModifier, bool> callback = delegate (Element element, ElementOperation operation, OperationElementModifier modifier)
					{
						var uniformElement = element as IUniformElement;
						if(uniformElement != null)
						{
							// Uniform elements whose flags exclude Layer stay unchanged; otherwise
							// their children are skipped and only the element itself is set. An
							// element already on the target layer returns false, so only real
							// changes count.
							if((uniformElement.Uniform & ElementUniform.Layer) == 0)
							{
								return false;
							}
							operation.SkipsChildren = true;
						}
						if(element.Header.Layer == layer)
						{
							return false;
						}
						element.Header.Layer = layer;
						return true;
					};
					var action = new ActionElementOperation(false, true, false, callback);
					var iterator = new ElementIterator(Model.ElementBlocks.Main);
					iterator.Filter = ElementIteratorFilter.Normal | ElementIteratorFilter.Panel | ElementIteratorFilter.Customized;
					iterator.OperationUnit = ElementOperationUnit.Element;
					iterator.Operate(action);
					Model.LayerMap.RegulateModel();
				}
				catch
				{
					// On failure the edit is discarded, then EndEdit still runs in finally and the
					// exception propagates.
					Model.DiscardEdit();
					throw;
				}
			}
			finally
			{
				Model.EndEdit();
				if(!isVisible)
				{
					Model.EndUpdate();
				}
			}
			// Resyncs the control to the support's selection after the edit, without re-entering
			// this handler.
			IsChangingInternally = true;
			try
			{
				UpdateSelection();
			}
			finally
			{
				IsChangingInternally = false;
			}
			CommandManager.RefreshCommand();
		}
	}
}
