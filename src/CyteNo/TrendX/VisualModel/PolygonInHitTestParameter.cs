namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 多角形の内側にすべて収まる要素を調べる条件です。
	/// </summary>
	public class PolygonInHitTestParameter : HitTestParameter
	{
		/// <summary>多角形のない条件を初期化します。</summary>
		public PolygonInHitTestParameter()
		{
		}

		/// <summary>多角形を指定して初期化します。</summary>
		public PolygonInHitTestParameter(Polygon2D polygon)
		{
			this.Polygon = polygon;
		}

		/// <summary>多角形を取得または設定します。</summary>
		public Polygon2D Polygon { get; set; }

		public override Vector2[] GetPoints2D()
		{
			return this.Polygon.Points ?? new Vector2[0];
		}
	}
}
