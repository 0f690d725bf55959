namespace CyteNo.TrendX.Math.Geometry2D
{
	public struct InfiniteLine2D
	{
	}
}
