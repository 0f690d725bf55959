namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// ペンのリボンバーとコンボボックスの文字列です。
	/// </summary>
	internal static class ToolStrings
	{
		public const string Pen = "ペン";
		public const string ChangePenColor = "ペンの色";
		public const string ChangePenColorMessage = "入力する要素のペンの色を設定します。";
		public const string ChangePenDashStyle = "ペンの線種";
		public const string ChangePenDashStyleMessage = "入力する要素のペンの線種を設定します。";
		public const string ChangePenThickness = "ペンの太さの変更";
		public const string ChangePenThicknessMessage = "選択した要素のペンの太さを変更します。";
	}
}
