namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// ビューが初めに、また全体を表示するときに表示する範囲 (ワールド座標) です。
	/// </summary>
	public sealed class HomeArea
	{
		/// <summary>表示する範囲を取得または設定します。</summary>
		public Rect3D Rect { get; set; }
	}
}
