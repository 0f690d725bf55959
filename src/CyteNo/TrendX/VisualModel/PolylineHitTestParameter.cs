namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 折れ線のいずれかの辺に交わる要素を調べる条件です。
	/// </summary>
	public class PolylineHitTestParameter : HitTestParameter
	{
		/// <summary>折れ線のない条件を初期化します。</summary>
		public PolylineHitTestParameter()
		{
		}

		/// <summary>折れ線を指定して初期化します。</summary>
		public PolylineHitTestParameter(Polyline2D polyline)
		{
			this.Polyline = polyline;
		}

		/// <summary>折れ線を取得または設定します。</summary>
		public Polyline2D Polyline { get; set; }

		public override Vector2[] GetPoints2D()
		{
			return this.Polyline.Points ?? new Vector2[0];
		}
	}
}
