namespace CyteNo.TrendX.Math.Geometry
{
	using System;

	/// <summary>
	/// 三次元の回転を表す四元数を表現します。
	/// </summary>
	[Serializable]
	public struct Quaternion
	{
		public double X;

		public double Y;

		public double Z;

		public double W;

		public Quaternion(double x, double y, double z, double w)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
			this.W = w;
		}

		/// <summary>
		/// 軸のまわりに右手系で指定した角度だけ回転する四元数を生成します。
		/// </summary>
		public static Quaternion Rotation(Vector3 axis, double angle)
		{
			axis.Normalize();
			double sin = Math.Sin(angle / 2d);
			return new Quaternion(axis.X * sin, axis.Y * sin, axis.Z * sin, Math.Cos(angle / 2d));
		}

		/// <summary>
		/// 二つの回転の間を球面線形補間します。
		/// </summary>
		public static Quaternion Slerp(Quaternion from, Quaternion to, double ratio)
		{
			double dot = from.X * to.X + from.Y * to.Y + from.Z * to.Z + from.W * to.W;
			// The shorter way round is taken; q and -q are the same rotation.
			if (dot < 0d)
			{
				dot = -dot;
				to = new Quaternion(-to.X, -to.Y, -to.Z, -to.W);
			}

			double scale0 = 1d - ratio, scale1 = ratio;
			if (dot < 1d - 1e-9)
			{
				double theta = Math.Acos(dot);
				double sin = Math.Sin(theta);
				scale0 = Math.Sin((1d - ratio) * theta) / sin;
				scale1 = Math.Sin(ratio * theta) / sin;
			}

			return new Quaternion(
				scale0 * from.X + scale1 * to.X,
				scale0 * from.Y + scale1 * to.Y,
				scale0 * from.Z + scale1 * to.Z,
				scale0 * from.W + scale1 * to.W);
		}

		/// <summary>
		/// 逆向きの回転 (共役) を返します。
		/// </summary>
		/// <remarks>
		/// 成分の符号をすべて反転した四元数は同じ回転を表すため、単項マイナスは逆回転として定義されます。
		/// </remarks>
		public static Quaternion operator -(Quaternion rotation)
		{
			return new Quaternion(-rotation.X, -rotation.Y, -rotation.Z, rotation.W);
		}
	}
}
