namespace CyteNo.TrendX.VisualModel.CollectionFiles.Dialogs
{
	/// <summary>
	/// 042 (PenColorSettingButton) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
