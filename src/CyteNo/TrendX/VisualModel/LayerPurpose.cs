namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// レイヤーの用途を表します。
	/// </summary>
	public enum LayerPurpose
	{
		/// <summary>通常の (編集する要素を置く) レイヤーです。</summary>
		Normal = 0,
		/// <summary>通常の (編集する要素を置く) レイヤーです。</summary>
		Edit = Normal,
		/// <summary>補助線を表示するレイヤーです。</summary>
		Assistant = 1,
		/// <summary>修正線などを表示するレイヤーです。</summary>
		Correction = 2,
	}
}
