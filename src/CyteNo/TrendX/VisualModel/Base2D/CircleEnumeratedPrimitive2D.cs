namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された円を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class CircleEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>円です。</summary>
		public Circle2D Circle;

		/// <summary>円、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public CircleEnumeratedPrimitive2D(Circle2D circle, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.Circle = circle;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
