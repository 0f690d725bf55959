namespace CyteNo.TrendX.VisualModel.Rendering
{
	/// <summary>
	/// 042 (PenColorListBox) and 037 import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
