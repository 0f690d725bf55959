namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 寸法の種類です。寸法の要素の測るもの、編集できる寸法 (<see cref="EditDimension"/>) が表す値を表します。
	/// 寸法の要素の種類は、交換形式の寸法の種類 (dcDimensionPurpose) と同じ値です。
	/// </summary>
	public enum DimensionPurpose
	{
		/// <summary>要素の大きさ (幅、高さ)。</summary>
		Element = 11,
		/// <summary>長さ。</summary>
		Length = 3,
		/// <summary>半径。</summary>
		Radius = 9,
		/// <summary>X 方向の半径 (楕円の半径)。</summary>
		RadiusX = 12,
		/// <summary>直径。</summary>
		Diameter = 10,
		/// <summary>座標の成分。</summary>
		Coordinate = 13,
		/// <summary>配置した画像の大きさ。</summary>
		AlignedImageSize = 14,
		/// <summary>角度。</summary>
		Angle = 5,
		/// <summary>符号付きの角度。</summary>
		SignedAngle = 15,
		/// <summary>開始の角度。</summary>
		Start = 16,
		/// <summary>円弧の角度の大きさ。</summary>
		Arc = 4,
		/// <summary>楕円弧の開始点の角度。</summary>
		EllipticalArc2DStartPoint = 17,
		/// <summary>楕円弧の角度の範囲。</summary>
		EllipticalArc2DTrim = 18,
		/// <summary>二次元の点。</summary>
		Point2D = 19,
		/// <summary>点の X 座標。</summary>
		PointX = 20,
		/// <summary>点の Y 座標。</summary>
		PointY = 21,
		/// <summary>点の Z 座標。</summary>
		PointZ = 22,
		/// <summary>二次元の線分。</summary>
		Line2D = 23,
		/// <summary>線分の X 方向の長さ。</summary>
		LineX = 24,
		/// <summary>線分の Y 方向の長さ。</summary>
		LineY = 25,
		/// <summary>線分の Z 方向の長さ。</summary>
		LineZ = 26,
	}
}
