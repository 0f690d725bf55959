namespace CyteNo.TrendX.Math.Geometry
{
	public struct Homogeneous3
	{
	}
}
