namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// テクスチャの画像を面に並べる方法を表します。値はサンプラーの配列の添字にも使われます。
	/// </summary>
	public enum TextureTileType
	{
		/// <summary>画像を一枚だけ置きます。</summary>
		None,

		/// <summary>画像を縦横に繰り返して並べます。</summary>
		Tile,

		/// <summary>横に並べるたびに左右を裏返します。</summary>
		FlipX,

		/// <summary>縦に並べるたびに上下を裏返します。</summary>
		FlipY,

		/// <summary>縦横に並べるたびに上下左右を裏返します。</summary>
		FlipXY,
	}
}
