/*
 * Three drag-smoothing levels, with None as the zero default.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public enum SmoothDrag
	{
		None = 0,
		Poor,
		Full,
	}
}
