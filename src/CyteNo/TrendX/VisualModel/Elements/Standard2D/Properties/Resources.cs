namespace CyteNo.TrendX.VisualModel.Elements.Standard2D.Properties
{
	/// <summary>
	/// 部品と記号のリボンバーの編集の名前とツールチップです。
	/// </summary>
	internal static class Resources
	{
		/// <summary>選択した要素の設定を変える編集の名前の頭。</summary>
		public const string EditCommandElementPropertyName = "要素の設定: ";

		/// <summary>記号を変える編集の名前。</summary>
		public const string EditSymbolCommandName = "記号";

		/// <summary>ペンの色を使うかどうかを変える編集の名前。</summary>
		public const string EditSymbolPenColorIsEnabledCommandName = "ペンの色を使う";

		/// <summary>倍率を変える編集の名前。</summary>
		public const string EditSymbolScaleCommandName = "倍率";

		/// <summary>角度を変える編集の名前。</summary>
		public const string EditSymbolAngleCommandName = "角度";

		/// <summary>部品の設定を変える編集の名前の頭。</summary>
		public const string EPart2DRibbonBar_EditPartRibbonBar = "部品の設定: ";

		/// <summary>部品を変える編集の名前。</summary>
		public const string EPart2DRibbonBar_AboutCommandMessage = "部品";

		/// <summary>部品の画層、倍率、角度を変える編集の名前。</summary>
		public const string EPart2DRibbonBar_EditPart2DCommandMessage = "配置";

		/// <summary>部品の倍率の入力欄のツールチップ。</summary>
		public const string InputPart2DRibbonBar_UpdateState = "倍率";
	}
}
