namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 列挙された円弧を表します。
	/// </summary>
	public sealed class ArcEnumeratedPrimitive2D : EnumeratedPrimitive2D
	{
		/// <summary>円弧です。</summary>
		public Arc2D Arc;

		/// <summary>円弧を指定して初期化します。</summary>
		public ArcEnumeratedPrimitive2D(Arc2D arc)
		{
			this.Arc = arc;
		}
	}
}
