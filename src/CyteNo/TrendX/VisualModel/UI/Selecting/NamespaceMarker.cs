namespace CyteNo.TrendX.VisualModel.UI.Selecting
{
	/// <summary>
	/// 043 (DimensionDetailRibbonBar) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
