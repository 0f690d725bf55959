namespace CyteNo.TrendX.Data.Core
{
	/// <summary>
	/// 026 (CameraOperationParameter2D, Dot2DCommandParameter, Get/SetMarkerAngleSizeElementImplementer) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
