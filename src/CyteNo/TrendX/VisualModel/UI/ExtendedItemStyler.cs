namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// レイヤの項目（<see cref="LayerBoxItem"/>）の、設定を切り替える画像の <c>Tag</c> です。
	/// </summary>
	internal static class ExtendedItemStyler
	{
		public const string VisibleButton = "VisibleButton";
		public const string SnappableButton = "SnappableButton";
		public const string SearchableButton = "SearchableButton";
	}
}
