namespace CyteNo.TrendX.VisualModel.Base
{
	/// <summary>
	/// 026 (ElementDrawContext2D), 038 (CoordinateSystem3DElement) and others import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
