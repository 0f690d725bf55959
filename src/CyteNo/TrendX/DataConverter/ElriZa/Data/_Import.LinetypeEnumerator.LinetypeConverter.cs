/*
 * Turns one line type into a pen dash style item whose dash array holds the first Number segment
 * values.
 */
using CyteNo.TrendX.DataConverter;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class LinetypeEnumerator
		{
			private sealed class LinetypeConverter : EntityConverter.ILinetypeConverter
			{
				private AvyeLineType linetype;

				public LinetypeConverter(AvyeLineType linetype)
				{
					this.linetype = linetype;
				}

				dcPenDashStyleItem EntityConverter.ILinetypeConverter.GetPenDashStyleItem()
				{
					dcPenDashStyleItem result = new dcPenDashStyleItem();
					result.Color = 0xFF000000u;
					// With Number 3 and segments 2, 1, 0.5, the result is {2, 1, 0.5}. A count of
					// zero or less gives a null dash style. Number must not exceed Segment's
					// length, or the copy throws.
					if (linetype.Number > 0)
					{
						result.DashStyle = new double[linetype.Number];
						int num = 0;
						if (num < linetype.Number)
						{
							do
							{
								result.DashStyle[num] = linetype.Segment[num];
								num++;
							}
							while (num < linetype.Number);
						}
					}
					else
					{
						result.DashStyle = null;
					}
					return result;
				}
			}
		}
	}
}
