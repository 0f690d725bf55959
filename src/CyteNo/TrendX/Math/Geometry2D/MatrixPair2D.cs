namespace CyteNo.TrendX.Math.Geometry2D
{
	public struct MatrixPair2D
	{
	}
}
