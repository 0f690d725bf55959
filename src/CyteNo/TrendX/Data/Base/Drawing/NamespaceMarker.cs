namespace CyteNo.TrendX.Data.Base.Drawing
{
	/// <summary>
	/// 042 (ImagePropertyDialog, StandardCorrectorDialog) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
