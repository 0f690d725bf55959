namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// レイヤのコンボボックスの文字列です。
	/// </summary>
	internal static class strings
	{
		public const string EditLayerSetting = "レイヤの設定の変更";
	}
}
