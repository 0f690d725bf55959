/*
 * Three overall rendering quality levels, from speed-first to quality-first.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public enum TotalRenderQualityDirect2D1
	{
		HighSpeed,
		Normal,
		HighQuality,
	}
}
