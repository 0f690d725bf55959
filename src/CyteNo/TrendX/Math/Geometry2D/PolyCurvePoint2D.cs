namespace CyteNo.TrendX.Math.Geometry2D
{
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 折れ曲線を構成する点です。
	/// </summary>
	public struct PolyCurvePoint2D
	{
		/// <summary>
		/// 点の座標です。
		/// </summary>
		public Vector2 Position;

		/// <summary>
		/// 点の種類 (フラグを含む) です。
		/// </summary>
		public PolyCurvePointType2D Type;

		/// <summary>
		/// 点の種類からフラグを除いた形を取得します。
		/// </summary>
		public PolyCurvePointType2D GeometryType
		{
			get { return this.Type & PolyCurvePointType2D.GeometryMask; }
		}
	}
}
