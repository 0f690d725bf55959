namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// ヒットテストの条件の基底クラスです。条件の形状はセクションの座標で表します。
	/// </summary>
	public abstract class HitTestParameter
	{
		/// <summary>面の内側もヒットとして数えるかどうかを取得または設定します。</summary>
		public bool TestsFill { get; set; }

		/// <summary>
		/// 条件の形状を代表する点を取得します。面の内側のテストは、このいずれかの点が内側にあるかを調べます。
		/// </summary>
		public abstract Vector2[] GetPoints2D();
	}
}
