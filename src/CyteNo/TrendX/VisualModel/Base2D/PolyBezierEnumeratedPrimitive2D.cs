namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された連続したベジエ曲線を表します。
	/// </summary>
	public sealed class PolyBezierEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>連続したベジエ曲線です。</summary>
		public PolyBezier2D PolyBezier;

		/// <summary>連続したベジエ曲線を指定して初期化します。</summary>
		public PolyBezierEnumeratedPrimitive2D(PolyBezier2D polyBezier)
		{
			this.PolyBezier = polyBezier;
		}
	}
}
