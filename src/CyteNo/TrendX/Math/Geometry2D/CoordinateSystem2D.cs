namespace CyteNo.TrendX.Math.Geometry2D
{
	public struct CoordinateSystem2D
	{
	}
}
