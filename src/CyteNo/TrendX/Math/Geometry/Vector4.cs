namespace CyteNo.TrendX.Math.Geometry
{
	using System;

	/// <summary>
	/// 四次元のベクトルを表現します。
	/// </summary>
	[Serializable]
	public struct Vector4
	{
		public double X;

		public double Y;

		public double Z;

		public double W;

		public static readonly Vector4 Zero = new Vector4(0d, 0d, 0d, 0d);

		public Vector4(double x, double y, double z, double w)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
			this.W = w;
		}

		/// <summary>
		/// 三次元ベクトルとW成分から<see cref="Vector4"/>を初期化します。
		/// </summary>
		public Vector4(Vector3 vector, double w)
			: this(vector.X, vector.Y, vector.Z, w)
		{
		}

		public static Vector4 operator +(Vector4 vector0, Vector4 vector1)
		{
			return new Vector4(vector0.X + vector1.X, vector0.Y + vector1.Y, vector0.Z + vector1.Z, vector0.W + vector1.W);
		}

		public static Vector4 operator *(Vector4 vector, double scale)
		{
			return new Vector4(vector.X * scale, vector.Y * scale, vector.Z * scale, vector.W * scale);
		}

		/// <summary>
		/// 三次元の位置を、W成分を1とした同次座標の<see cref="Vector4"/>に変換します。
		/// </summary>
		public static explicit operator Vector4(Vector3 vector)
		{
			return new Vector4(vector, 1d);
		}

		public override string ToString()
		{
			return CyteNo.TrendX.Framework.DoubleCollectionType.ToString(new[] { this.X, this.Y, this.Z, this.W });
		}
	}
}
