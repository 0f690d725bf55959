namespace CyteNo.TrendX.VisualModel.Elements.Materials.Properties
{
	/// <summary>
	/// マテリアルの画像 (<see cref="BitmapImage"/>) が使う文字列です。
	/// </summary>
	internal static class Resources
	{
		/// <summary>画像ファイルを読み込めなかったときのメッセージです。</summary>
		public const string FailedToRead = "画像を読み込めませんでした。";

		/// <summary>
		/// 画像の中身を変えるときの、元に戻す記録の識別子です。記録はこの識別子で中身 (<see cref="Bits"/>) を残します。
		/// </summary>
		public const string Change = Bits;

		/// <summary>画像の中身を保存する XML 要素の名前です。</summary>
		public const string Bits = "Bits";

		/// <summary>デバッグ用の文書で、画像の中身の長さを書く段落の書式です。</summary>
		public const string BitsLength = "(Bits.Length)\n{0}";
	}
}
