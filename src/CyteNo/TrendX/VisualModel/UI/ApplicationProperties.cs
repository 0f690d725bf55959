namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// ペンの太さの設定ダイアログの文字列です。
	/// </summary>
	internal static class ApplicationProperties
	{
		public const string MenuItemSettingPenThickness = "ペンの太さの設定";

		/// <summary>項目の色が変わったことを知らせる値の名前（項目の <c>Color</c>）。</summary>
		public const string MenuItemSettingLineColor = "Color";

		public const string MessageBoxLineThicknessUsed = "使われている太さは削除できません。";
		public const string ExceptionInvalidInput = "入力が正しくありません: ";
		public const string ExceptionInvalidMessage = "次の番号はすでに使われています: ";
		public const string ExceptionInvalidEnd = "…";
	}
}
