namespace CyteNo.TrendX.Math.Geometry
{
	public struct Point3
	{
	}
}
