namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された矩形を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class RectEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>矩形です。</summary>
		public Rect2D Rect;

		/// <summary>矩形、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public RectEnumeratedPrimitive2D(Rect2D rect, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.Rect = rect;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
