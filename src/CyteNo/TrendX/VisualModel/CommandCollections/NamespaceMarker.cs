namespace CyteNo.TrendX.VisualModel.CommandCollections
{
	/// <summary>
	/// 042 (InputPenThicknessComboBox) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
