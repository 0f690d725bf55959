namespace CyteNo.TrendX.VisualModel.UI.View2D
{
	/// <summary>
	/// 043 (DimensionReferencePenControl) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
