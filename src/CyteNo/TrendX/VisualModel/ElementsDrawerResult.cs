namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="ElementsDrawer.Draw"/> の結果を表します。
	/// </summary>
	public enum ElementsDrawerResult
	{
		/// <summary>すべての要素を描き終えました。</summary>
		Completed,
		/// <summary>1 回に描く要素の数に達しました。続けて <see cref="ElementsDrawer.Draw"/> を呼び出します。</summary>
		ContinueDrawing,
		/// <summary>1 回に描く時間を使い切りました。ほかの処理の後で続きを描きます。</summary>
		Interrupt,
		/// <summary>描画コンテキストやモデルがなく、描けませんでした。</summary>
		Suspended,
	}
}
