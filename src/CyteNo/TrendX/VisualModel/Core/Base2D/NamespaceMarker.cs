namespace CyteNo.TrendX.VisualModel.Core.Base2D
{
	/// <summary>
	/// 026 (Dot2DCommandParameter, Get/SetMarkerAngleSizeElementImplementer) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
