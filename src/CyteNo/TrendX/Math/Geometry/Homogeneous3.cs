namespace CyteNo.TrendX.Math.Geometry
{
	using System;

	/// <summary>
	/// 三次元の点の同次座標 (X, Y, Z, W) を表現します。点は (X/W, Y/W, Z/W) です。
	/// </summary>
	/// <remarks>
	/// 038 の Direct3D 11 描画が別名 (GeometryH3) で名前を引いていますが、メンバーを呼ぶ箇所はありません。
	/// </remarks>
	[Serializable]
	public struct Homogeneous3
	{
		public double X;

		public double Y;

		public double Z;

		public double W;
	}
}
