/*
 * Wraps one layer and copies its name, color and visibility into a new dcLayerItem, deriving
 * snappability from the frozen flag.
 */
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class LayerEnumerator
		{
			private sealed class LayerConverter : EntityConverter.ILayerConverter
			{
				private AvyeLayer layer;

				public LayerConverter(AvyeLayer layer)
				{
					this.layer = layer;
				}

				dcLayerItem EntityConverter.ILayerConverter.GetLayerItem()
				{
					dcLayerItem result = new dcLayerItem();
					result.Name = layer.Name;
					result.Color = layer.Color;
					// A frozen layer is not snappable. IsSearchable is assigned twice, and the
					// later assignment from IsTouchable sets its final value.
					result.IsSnappable = !layer.IsFrozen;
					result.IsSearchable = !layer.IsFrozen;
					result.IsSearchable = layer.IsTouchable;
					result.IsVisible = layer.IsVisible;
					return result;
				}
			}
		}
	}
}
