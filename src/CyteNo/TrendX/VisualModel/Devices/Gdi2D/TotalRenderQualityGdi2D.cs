/*
 * Three rendering quality levels, from fastest to highest quality.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	public enum TotalRenderQualityGdi2D
	{
		HighSpeed = 0,
		Normal = 1,
		HighQuality = 2,
	}
}
