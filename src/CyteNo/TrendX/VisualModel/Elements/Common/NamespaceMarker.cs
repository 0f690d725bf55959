namespace CyteNo.TrendX.VisualModel.Elements.Common
{
	/// <summary>
	/// 042 (the part and symbol collection dialogs and items) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
