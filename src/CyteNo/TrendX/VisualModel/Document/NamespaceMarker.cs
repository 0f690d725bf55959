namespace CyteNo.TrendX.VisualModel.Document
{
	/// <summary>
	/// 027 (Camera3D) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
