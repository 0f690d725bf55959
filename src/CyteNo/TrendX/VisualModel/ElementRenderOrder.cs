namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素を描く順序を表します。
	/// </summary>
	public enum ElementRenderOrder
	{
		/// <summary>要素の並び順に描きます。</summary>
		Default,
		/// <summary>レイヤーの順に描きます。</summary>
		Layer,
		/// <summary>ユーザーレイヤー 0 の順に描きます。</summary>
		UserLayer0,
		/// <summary>ユーザーレイヤー 1 の順に描きます。</summary>
		UserLayer1,
		/// <summary>背景の要素から前景の要素へ描きます。</summary>
		BackgroundToFore,
		/// <summary>選択された要素を最前面に描きます。</summary>
		Top,
	}
}
