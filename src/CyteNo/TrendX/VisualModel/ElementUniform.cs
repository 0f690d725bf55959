namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// グループなどの要素が子の要素に対して統一する値を表します。
	/// </summary>
	[Flags]
	public enum ElementUniform
	{
		/// <summary>統一する値はありません。</summary>
		None = 0,
		/// <summary>統一する値はありません。</summary>
		Invariant = None,
		/// <summary>レイヤーを統一します。</summary>
		Layer = 0x01,
		/// <summary>レイヤーを統一します。</summary>
		LayerIsEnabled = Layer,
		/// <summary>ユーザーレイヤー 0 を統一します。</summary>
		UserLayer0 = 0x02,
		/// <summary>ユーザーレイヤー 1 を統一します。</summary>
		UserLayer1 = 0x04,
		/// <summary>ペンの色を統一します。</summary>
		PenColor = 0x08,
		/// <summary>レベルによる切り取りを有効にします。</summary>
		LevelClippingEnabled = 0x10,
		/// <summary>位置の移動を有効にします。</summary>
		PositionMovingEnabled = 0x20,
		/// <summary>位置へのスナップを有効にします。</summary>
		PositionSnappingEnabled = 0x40,
		/// <summary>表示を有効にします。</summary>
		VisibilityEnabled = 0x80,
		/// <summary>ペンの色を除くすべての値を統一します。</summary>
		All = Layer | UserLayer0 | UserLayer1,
	}
}
