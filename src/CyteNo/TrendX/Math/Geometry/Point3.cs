namespace CyteNo.TrendX.Math.Geometry
{
	using System;

	/// <summary>
	/// 三次元の点 (X, Y, Z) を表現します。
	/// </summary>
	/// <remarks>
	/// 038 の Direct3D 11 描画が別名 (GeometryPoint3) で名前を引いていますが、メンバーを呼ぶ箇所はありません。
	/// </remarks>
	[Serializable]
	public struct Point3
	{
		public double X;

		public double Y;

		public double Z;
	}
}
