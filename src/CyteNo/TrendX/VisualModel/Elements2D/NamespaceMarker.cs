namespace CyteNo.TrendX.VisualModel.Elements2D
{
	/// <summary>
	/// 043 (DimensionDetailRibbonBar, DimensionReferencePenControl) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
