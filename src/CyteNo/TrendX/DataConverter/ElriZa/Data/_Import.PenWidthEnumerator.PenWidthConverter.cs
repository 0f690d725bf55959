/*
 * Wraps one pen width entry and copies its Width into the Thickness of a new dcPenThicknessItem.
 */
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class PenWidthEnumerator
		{
			private sealed class PenWidthConverter : EntityConverter.IPenWidthConverter
			{
				private AvyePenWidthInfo penwidth;

				public PenWidthConverter(AvyePenWidthInfo penwidth)
				{
					this.penwidth = penwidth;
				}

				dcPenThicknessItem EntityConverter.IPenWidthConverter.GetPenThicknessItem()
				{
					dcPenThicknessItem result = new dcPenThicknessItem();
					// The width passes through as the thickness with no scaling.
					result.Thickness = penwidth.Width;
					return result;
				}
			}
		}
	}
}
