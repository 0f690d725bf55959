namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 三次元の座標またはベクトルを表現します。
	/// </summary>
	[Serializable]
	public struct Vector3 : IFormattable, IEquatable<Vector3>
	{
		public double X;

		public double Y;

		public double Z;

		public static readonly Vector3 Zero = new Vector3(0d, 0d, 0d);

		public static readonly Vector3 One = new Vector3(1d, 1d, 1d);

		public static readonly Vector3 UnitX = new Vector3(1d, 0d, 0d);

		public static readonly Vector3 UnitY = new Vector3(0d, 1d, 0d);

		public static readonly Vector3 UnitZ = new Vector3(0d, 0d, 1d);

		/// <summary>
		/// 各成分を指定して<see cref="Vector3"/>を初期化します。
		/// </summary>
		public Vector3(double x, double y, double z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public double Length
		{
			get { return Math.Sqrt(this.SquareLength); }
		}

		public double SquareLength
		{
			get { return this.X * this.X + this.Y * this.Y + this.Z * this.Z; }
		}

		/// <summary>
		/// 全成分が厳密にゼロかどうかを取得します。
		/// </summary>
		public bool IsZero
		{
			get { return this.X == 0d && this.Y == 0d && this.Z == 0d; }
		}

		/// <summary>
		/// 全成分が本質的にゼロかどうかを取得します。
		/// </summary>
		public bool IsTiny
		{
			get { return RealType.IsTiny(this.X) && RealType.IsTiny(this.Y) && RealType.IsTiny(this.Z); }
		}

		public static double DotProduct(Vector3 vector0, Vector3 vector1)
		{
			return vector0.X * vector1.X + vector0.Y * vector1.Y + vector0.Z * vector1.Z;
		}

		public static Vector3 CrossProduct(Vector3 vector0, Vector3 vector1)
		{
			return new Vector3(
				vector0.Y * vector1.Z - vector0.Z * vector1.Y,
				vector0.Z * vector1.X - vector0.X * vector1.Z,
				vector0.X * vector1.Y - vector0.Y * vector1.X);
		}

		public double GetDistance(Vector3 point)
		{
			return (point - this).Length;
		}

		/// <summary>
		/// このベクトルを長さ1にします。ゼロベクトルは変更されません。
		/// </summary>
		public void Normalize()
		{
			double length = this.Length;
			if (length != 0d)
			{
				this /= length;
			}
		}

		public static Vector3 Normalize(Vector3 vector)
		{
			vector.Normalize();
			return vector;
		}

		/// <summary>
		/// 長さと、Z軸を上とした方位角 (X軸から反時計回り) と仰角を取得します。
		/// <see cref="Matrix4.Look(Vector3, double, double)"/>と同じ角度の取り方です。
		/// </summary>
		public void GetSphericalPolarVector(out double length, out double yaw, out double pitch)
		{
			length = this.Length;
			yaw = Math.Atan2(this.Y, this.X);
			pitch = Math.Atan2(this.Z, Math.Sqrt(this.X * this.X + this.Y * this.Y));
		}

		/// <summary>
		/// 各成分を指定された倍率で拡大縮小します。
		/// </summary>
		public void Scale(double factor)
		{
			this *= factor;
		}

		/// <summary>
		/// 指定された点を中心に、座標として拡大縮小します。
		/// </summary>
		public void ScaleAt(double factor, Vector3 center)
		{
			this = center + (this - center) * factor;
		}

		/// <summary>
		/// 二つの値の間を線形補間します。
		/// </summary>
		public static Vector3 Lerp(Vector3 from, Vector3 to, double ratio)
		{
			return from + (to - from) * ratio;
		}

		/// <summary>
		/// Catmull-Romスプラインで<paramref name="point1"/>から<paramref name="point2"/>の間を補間します。
		/// </summary>
		public static Vector3 CatmullRom(Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3, double ratio)
		{
			double t2 = ratio * ratio;
			double t3 = t2 * ratio;
			return (point1 * 2d
				+ (point2 - point0) * ratio
				+ (point0 * 2d - point1 * 5d + point2 * 4d - point3) * t2
				+ (point1 * 3d - point0 - point2 * 3d + point3) * t3) * 0.5d;
		}

		/// <summary>
		/// 指定された点を通る軸のまわりに、右手系で回転します。
		/// </summary>
		public void RotateAt(Vector3 axis, double angle, Vector3 origin)
		{
			axis.Normalize();
			var v = this - origin;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			// Rodrigues' rotation formula.
			v = v * cos + CrossProduct(axis, v) * sin + axis * (DotProduct(axis, v) * (1d - cos));
			this = v + origin;
		}

		/// <summary>
		/// 指定された点を通るZ軸に平行な軸のまわりに回転します。
		/// </summary>
		public void RotateZAt(double angle, Vector3 origin)
		{
			this.RotateAt(UnitZ, angle, origin);
		}

		/// <summary>
		/// 座標として行列で変換します。W成分が1でない場合はWで除算します。
		/// </summary>
		public void TransformPoint(Matrix4 matrix)
		{
			double x = this.X, y = this.Y, z = this.Z;
			this.X = x * matrix.M11 + y * matrix.M21 + z * matrix.M31 + matrix.M41;
			this.Y = x * matrix.M12 + y * matrix.M22 + z * matrix.M32 + matrix.M42;
			this.Z = x * matrix.M13 + y * matrix.M23 + z * matrix.M33 + matrix.M43;
			double w = x * matrix.M14 + y * matrix.M24 + z * matrix.M34 + matrix.M44;
			if (w != 1d && w != 0d)
			{
				this /= w;
			}
		}

		public static Vector3 TransformPoint(Vector3 point, Matrix4 matrix)
		{
			point.TransformPoint(matrix);
			return point;
		}

		/// <summary>
		/// 方向として行列で変換します (平行移動を含みません)。
		/// </summary>
		public void TransformVector(Matrix4 matrix)
		{
			double x = this.X, y = this.Y, z = this.Z;
			this.X = x * matrix.M11 + y * matrix.M21 + z * matrix.M31;
			this.Y = x * matrix.M12 + y * matrix.M22 + z * matrix.M32;
			this.Z = x * matrix.M13 + y * matrix.M23 + z * matrix.M33;
		}

		public static Vector3 TransformVector(Vector3 vector, Matrix4 matrix)
		{
			vector.TransformVector(matrix);
			return vector;
		}

		#region 演算子

		public static Vector3 operator +(Vector3 vector0, Vector3 vector1)
		{
			return new Vector3(vector0.X + vector1.X, vector0.Y + vector1.Y, vector0.Z + vector1.Z);
		}

		public static Vector3 operator -(Vector3 vector0, Vector3 vector1)
		{
			return new Vector3(vector0.X - vector1.X, vector0.Y - vector1.Y, vector0.Z - vector1.Z);
		}

		public static Vector3 operator -(Vector3 vector)
		{
			return new Vector3(-vector.X, -vector.Y, -vector.Z);
		}

		public static Vector3 operator *(Vector3 vector, double scale)
		{
			return new Vector3(vector.X * scale, vector.Y * scale, vector.Z * scale);
		}

		public static Vector3 operator *(double scale, Vector3 vector)
		{
			return vector * scale;
		}

		public static Vector3 operator /(Vector3 vector, double scale)
		{
			return new Vector3(vector.X / scale, vector.Y / scale, vector.Z / scale);
		}

		public static bool operator ==(Vector3 vector0, Vector3 vector1)
		{
			return vector0.X == vector1.X && vector0.Y == vector1.Y && vector0.Z == vector1.Z;
		}

		public static bool operator !=(Vector3 vector0, Vector3 vector1)
		{
			return !(vector0 == vector1);
		}

		/// <summary>
		/// Z成分を捨てた二次元ベクトルに変換します。
		/// </summary>
		public static explicit operator Vector2(Vector3 vector)
		{
			return new Vector2(vector.X, vector.Y);
		}

		#endregion

		public bool Equals(Vector3 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector3 && this == (Vector3)obj;
		}

		public override int GetHashCode()
		{
			return this.X.GetHashCode() ^ (this.Y.GetHashCode() * 397) ^ (this.Z.GetHashCode() * 7919);
		}

		#region 文字列表現

		/// <summary>
		/// "X,Y,Z" の形式の文字列を<see cref="Vector3"/>に変換を試みます。失敗した場合はゼロベクトルが格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Vector3 value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 3, out numbers))
			{
				value = Zero;
				return false;
			}

			value = new Vector3(numbers[0], numbers[1], numbers[2]);
			return true;
		}

		public static bool TryParse(string source, out Vector3 value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.X, this.Y, this.Z });
		}

		#endregion
	}
}
