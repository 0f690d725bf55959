using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューの振る舞いを表します。
	/// </summary>
	[Flags]
	public enum ViewBehavior
	{
		/// <summary>指定なし。</summary>
		None = 0,
		/// <summary>2D の論理ビュー（断面を平面として描く編集用の表示）です。2D の要素は 2D の範囲を答えます。</summary>
		LogicalView = 0x1,
		/// <summary>カメラを動かせます。</summary>
		Movable = 0x2,
		/// <summary>集中的に描画します（常に最新の状態を描画します）。</summary>
		Intensive = 0x4,
		/// <summary>入力をグリッド領域に合わせます。</summary>
		FitGridArea = 0x8,
		/// <summary>下敷きとして描画します。</summary>
		Underlay = 0x10,
		/// <summary>下敷きの内容として描画します。</summary>
		UnderlayContents = 0x20,
		/// <summary>3D の描画内容をキャッシュします。</summary>
		Cached3D = 0x40,
		/// <summary>選択された要素の輪郭だけを描きます。</summary>
		ShowSelectionOutline = 0x80,
		/// <summary>要素を表示しません。</summary>
		PreventElementsShowing = 0x400,
		/// <summary>補助要素（補助線、補助の範囲）を描画しません（図として見せるだけのビュー）。</summary>
		SkipAssistants = 0x800,
		/// <summary>論理デバイスを使用して印刷します。</summary>
		UseLogDevice = 0x1000,
		/// <summary>ベクターで印刷します。</summary>
		VectorPrint = 0x2000,
	}
}
