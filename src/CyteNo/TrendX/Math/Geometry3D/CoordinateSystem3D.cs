namespace CyteNo.TrendX.Math.Geometry3D
{
	public struct CoordinateSystem3D
	{
	}
}
