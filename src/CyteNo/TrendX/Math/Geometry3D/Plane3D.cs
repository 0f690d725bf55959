namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 三次元の平面 Normal・p + Offset = 0 を表現します。
	/// </summary>
	[Serializable]
	public struct Plane3D
	{
		/// <summary>
		/// 単位法線ベクトルを示します。
		/// </summary>
		public Vector3 Normal;

		/// <summary>
		/// 原点から平面までの、法線と逆向きに測った符号付き距離を示します。
		/// </summary>
		public double Offset;

		public Plane3D(Vector3 normal, double offset)
		{
			this.Normal = normal;
			this.Offset = offset;
		}

		/// <summary>
		/// 平面上の一点と法線から平面を生成します。法線は正規化されます。
		/// </summary>
		public static Plane3D FromPointNormal(Vector3 point, Vector3 normal)
		{
			normal.Normalize();
			return new Plane3D(normal, -Vector3.DotProduct(normal, point));
		}

		/// <summary>
		/// 指定された点の、平面からの法線方向の符号付き距離を取得します。
		/// </summary>
		public double DotProductPoint(Vector3 point)
		{
			return Vector3.DotProduct(this.Normal, point) + this.Offset;
		}
	}
}
