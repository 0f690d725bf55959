namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 点から一定の距離の内にある要素を調べる条件です。
	/// </summary>
	public class PointHitTestParameter : HitTestParameter
	{
		/// <summary>条件のない点を初期化します。</summary>
		public PointHitTestParameter()
		{
		}

		/// <summary>点と距離を指定して初期化します。</summary>
		public PointHitTestParameter(Vector2 point, double range)
		{
			this.Point = point;
			this.Range = range;
		}

		/// <summary>点を取得または設定します。</summary>
		public Vector2 Point { get; set; }

		/// <summary>ヒットとする点からの距離を取得または設定します。この距離ちょうどもヒットです。</summary>
		public double Range { get; set; }

		/// <summary>
		/// 縁として数える形状の種類を取得または設定します。None でなければ、範囲の内にある縁が
		/// <see cref="HitTestElementOperation.SetMatch"/> で報告されます。
		/// </summary>
		public HitTestEdgeFilter EdgeFilter { get; set; }

		public override Vector2[] GetPoints2D()
		{
			return new Vector2[] { this.Point };
		}
	}
}
