namespace CyteNo.TrendX.Math.Geometry
{
	public struct MatrixPair4
	{
	}
}
