namespace CyteNo.TrendX.VisualModel.UiObjects
{
	/// <summary>
	/// 042 (InputPenThicknessComboBox, PenColorListBox, PenColorSettingButton) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
