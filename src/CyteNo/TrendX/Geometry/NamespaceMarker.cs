namespace CyteNo.TrendX.Geometry
{
	/// <summary>
	/// 026 (ElementDrawContext2D and its partial files) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
