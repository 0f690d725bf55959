namespace CyteNo.TrendX.ResourceContents
{
	/// <summary>
	/// 印刷で示すメッセージです。
	/// </summary>
	internal static class Strings
	{
		/// <summary>用紙の印刷できる範囲がシートの余白に収まらないときの確認です。</summary>
		public const string PrintTool_ImageableAreaChanged = "プリンターの印刷できる範囲がシートの余白を超えています。余白の外は印刷されません。印刷を続けますか?";

		/// <summary>印刷に失敗したときのメッセージの書式です。{0} は失敗の内容です。</summary>
		public const string PrintDialog_Error = "印刷できませんでした。\n{0}";
	}
}
