namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された連続した曲線を表します。
	/// </summary>
	public sealed class PolyCurveEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>連続した曲線です。</summary>
		public PolyCurve2D PolyCurve;

		/// <summary>連続した曲線を指定して初期化します。</summary>
		public PolyCurveEnumeratedPrimitive2D(PolyCurve2D polyCurve)
		{
			this.PolyCurve = polyCurve;
		}
	}
}
