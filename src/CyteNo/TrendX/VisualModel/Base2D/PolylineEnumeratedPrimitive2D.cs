namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された折れ線を表します。
	/// </summary>
	public sealed class PolylineEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>折れ線です。</summary>
		public Polyline2D Polyline;

		/// <summary>折れ線を指定して初期化します。</summary>
		public PolylineEnumeratedPrimitive2D(Polyline2D polyline)
		{
			this.Polyline = polyline;
		}
	}
}
