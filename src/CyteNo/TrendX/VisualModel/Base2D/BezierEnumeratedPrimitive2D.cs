namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙されたベジエ曲線を表します。
	/// </summary>
	public sealed class BezierEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>ベジエ曲線です。</summary>
		public Bezier2D Bezier;

		/// <summary>ベジエ曲線を指定して初期化します。</summary>
		public BezierEnumeratedPrimitive2D(Bezier2D bezier)
		{
			this.Bezier = bezier;
		}
	}
}
