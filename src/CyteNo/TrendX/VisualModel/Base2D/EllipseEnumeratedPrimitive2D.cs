namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された楕円を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class EllipseEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>楕円です。</summary>
		public Ellipse2D Ellipse;

		/// <summary>楕円、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public EllipseEnumeratedPrimitive2D(Ellipse2D ellipse, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.Ellipse = ellipse;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
