namespace CyteNo.TrendX.Math.Geometry3D
{
	public struct Plane3D
	{
	}
}
