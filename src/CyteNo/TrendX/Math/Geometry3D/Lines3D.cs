namespace CyteNo.TrendX.Math.Geometry3D
{
	public struct Lines3D
	{
	}
}
