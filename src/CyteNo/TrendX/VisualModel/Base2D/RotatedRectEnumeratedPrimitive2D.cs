namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された回転した矩形を表します。縁の線と面の括り方を持ちます。
	/// </summary>
	public sealed class RotatedRectEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>回転した矩形です。</summary>
		public RotatedRect2D RotatedRect;

		/// <summary>回転した矩形、縁の線の有無と面の括り方を指定して初期化します。</summary>
		public RotatedRectEnumeratedPrimitive2D(RotatedRect2D rotatedRect, bool hasStroke, EnumeratedPrimitive2DArea area)
		{
			this.RotatedRect = rotatedRect;
			this.HasStroke = hasStroke;
			this.Area = area;
		}
	}
}
