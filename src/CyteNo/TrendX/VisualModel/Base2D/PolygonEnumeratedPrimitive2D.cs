namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された多角形を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class PolygonEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>多角形です。</summary>
		public Polygon2D Polygon;

		/// <summary>多角形、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public PolygonEnumeratedPrimitive2D(Polygon2D polygon, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.Polygon = polygon;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
