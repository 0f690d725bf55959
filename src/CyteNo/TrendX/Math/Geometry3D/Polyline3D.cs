namespace CyteNo.TrendX.Math.Geometry3D
{
	public struct Polyline3D
	{
	}
}
