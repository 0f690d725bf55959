namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された楕円弧を表します。
	/// </summary>
	public sealed class EllipticalArcEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>楕円弧です。</summary>
		public EllipticalArc2D EllipticalArc;

		/// <summary>楕円弧を指定して初期化します。</summary>
		public EllipticalArcEnumeratedPrimitive2D(EllipticalArc2D ellipticalArc)
		{
			this.EllipticalArc = ellipticalArc;
		}
	}
}
