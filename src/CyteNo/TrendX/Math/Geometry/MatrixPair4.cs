namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 三次元の局所座標系と全体座標系の間の、互いに逆の二つの変換行列を表現します。
	/// </summary>
	[Serializable]
	public struct MatrixPair4
	{
		/// <summary>
		/// 局所座標を全体座標に移す行列を示します。
		/// </summary>
		public Matrix4 LocalToWorld;

		/// <summary>
		/// 全体座標を局所座標に移す行列を示します。
		/// </summary>
		public Matrix4 WorldToLocal;

		public MatrixPair4(Matrix4 localToWorld, Matrix4 worldToLocal)
		{
			this.LocalToWorld = localToWorld;
			this.WorldToLocal = worldToLocal;
		}

		/// <summary>
		/// 局所座標を全体座標に移す行列と、その逆行列の組を生成します。
		/// </summary>
		public static MatrixPair4 FromLocalToWorld(Matrix4 localToWorld)
		{
			var worldToLocal = localToWorld;
			worldToLocal.Invert();
			return new MatrixPair4(localToWorld, worldToLocal);
		}

		/// <summary>
		/// 二つの変換を続けた組を返します。<paramref name="pair0"/>の局所座標から<paramref name="pair1"/>の全体座標へ移します。
		/// </summary>
		public static MatrixPair4 operator *(MatrixPair4 pair0, MatrixPair4 pair1)
		{
			return new MatrixPair4(pair0.LocalToWorld * pair1.LocalToWorld, pair1.WorldToLocal * pair0.WorldToLocal);
		}

		/// <summary>
		/// XY平面上の変換の組を、Z成分を変えない三次元の変換の組に変換します。
		/// </summary>
		public static explicit operator MatrixPair4(MatrixPair2D pair)
		{
			return new MatrixPair4((Matrix4)pair.LocalToWorld, (Matrix4)pair.WorldToLocal);
		}
	}
}
