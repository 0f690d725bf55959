namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素の描画の方法を表します。
	/// </summary>
	public enum ElementDrawMethod
	{
		/// <summary>通常の描画。</summary>
		Normal,
		/// <summary>大きさを合わせるための描画（境界だけを求めます）。</summary>
		Fit,
		/// <summary>要素を分解するための描画。</summary>
		Disassemble,
		/// <summary>変形中の描画。</summary>
		Transform,
		/// <summary>同期描画。</summary>
		Synchronous,
		/// <summary>非同期描画。</summary>
		Asynchronous,
		/// <summary>遅延描画。</summary>
		Deferred,
		/// <summary>ブロック単位の描画。</summary>
		Block,
		/// <summary>直接の描画。</summary>
		Drawing,
		/// <summary>強調表示の描画。</summary>
		HighlightedDrawing,
		/// <summary>補助表示の描画。</summary>
		AssistantDrawing,
		/// <summary>フラグメントを置き換える描画。</summary>
		ReplaceFragments,
		/// <summary>対話操作のためのダム描画。</summary>
		InteractiveDumbTagging,
		/// <summary>システムのダム描画。</summary>
		SystemDumbTagging,
		/// <summary>前面の描画。</summary>
		TopBound,
		/// <summary>背面の描画。</summary>
		BottomBound,
		/// <summary>Direct2D による描画。</summary>
		Direct2D1,
		/// <summary>Direct3D による描画。</summary>
		UseDirect3D,
	}
}
