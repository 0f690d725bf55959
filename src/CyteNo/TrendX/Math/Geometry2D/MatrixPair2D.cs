namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 局所座標系と全体座標系の間の、互いに逆の二つの変換行列を表現します。
	/// </summary>
	[Serializable]
	public struct MatrixPair2D
	{
		/// <summary>
		/// 局所座標を全体座標に移す行列を示します。
		/// </summary>
		public Matrix2D LocalToWorld;

		/// <summary>
		/// 全体座標を局所座標に移す行列を示します。
		/// </summary>
		public Matrix2D WorldToLocal;

		public MatrixPair2D(Matrix2D localToWorld, Matrix2D worldToLocal)
		{
			this.LocalToWorld = localToWorld;
			this.WorldToLocal = worldToLocal;
		}

		/// <summary>
		/// 局所座標を全体座標に移す行列と、その逆行列の組を生成します。
		/// </summary>
		public static MatrixPair2D FromLocalToWorld(Matrix2D localToWorld)
		{
			var worldToLocal = localToWorld;
			worldToLocal.Invert();
			return new MatrixPair2D(localToWorld, worldToLocal);
		}
	}
}
