/*
 * Wraps one pen color entry and copies its Color into a new dcPenColorItem each time the item is
 * requested.
 */
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class PenColorEnumerator
		{
			private sealed class PenColorConverter : EntityConverter.IPenColorConverter
			{
				private AvyePenColorInfo pencolor;

				public PenColorConverter(AvyePenColorInfo pencolor)
				{
					this.pencolor = pencolor;
				}

				dcPenColorItem EntityConverter.IPenColorConverter.GetPenColorItem()
				{
					dcPenColorItem result = new dcPenColorItem();
					// The color value passes through unchanged, with no conversion.
					result.Color = pencolor.Color;
					return result;
				}
			}
		}
	}
}
