namespace CyteNo.TrendX.VisualModel.Types
{
	/// <summary>
	/// 026 (CommandSupport2D) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
