namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Framework;
	using Windows = System.Windows;

	/// <summary>
	/// 二次元の座標またはベクトルを表現します。
	/// </summary>
	[Serializable]
	public struct Vector2 : IFormattable, IEquatable<Vector2>
	{
		/// <summary>
		/// X成分を示します。
		/// </summary>
		public double X;

		/// <summary>
		/// Y成分を示します。
		/// </summary>
		public double Y;

		/// <summary>
		/// ゼロベクトルを示します。
		/// </summary>
		public static readonly Vector2 Zero = new Vector2(0d, 0d);

		/// <summary>
		/// X軸方向の単位ベクトルを示します。
		/// </summary>
		public static readonly Vector2 UnitX = new Vector2(1d, 0d);

		/// <summary>
		/// Y軸方向の単位ベクトルを示します。
		/// </summary>
		public static readonly Vector2 UnitY = new Vector2(0d, 1d);

		/// <summary>
		/// 各成分を指定して<see cref="Vector2"/>を初期化します。
		/// </summary>
		public Vector2(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}

		/// <summary>
		/// 長さを取得します。
		/// </summary>
		public double Length
		{
			get { return Math.Sqrt(this.X * this.X + this.Y * this.Y); }
		}

		/// <summary>
		/// 長さの平方を取得します。
		/// </summary>
		public double SquareLength
		{
			get { return this.X * this.X + this.Y * this.Y; }
		}

		/// <summary>
		/// X軸から反時計回りに測った角度 (ラジアン、-PiからPiの範囲) を取得します。
		/// </summary>
		public double Angle
		{
			get { return Math.Atan2(this.Y, this.X); }
		}

		/// <summary>
		/// 両成分が厳密にゼロかどうかを取得します。
		/// </summary>
		public bool IsZero
		{
			get { return this.X == 0d && this.Y == 0d; }
		}

		/// <summary>
		/// 両成分が本質的にゼロかどうかを取得します。
		/// </summary>
		public bool IsTiny
		{
			get { return RealType.IsTiny(this.X) && RealType.IsTiny(this.Y); }
		}

		/// <summary>
		/// 長さと角度 (ラジアン) からベクトルを生成します。
		/// </summary>
		public static Vector2 PolarVector(double length, double angle)
		{
			return new Vector2(length * Math.Cos(angle), length * Math.Sin(angle));
		}

		/// <summary>
		/// 内積を計算します。
		/// </summary>
		public static double DotProduct(Vector2 vector0, Vector2 vector1)
		{
			return vector0.X * vector1.X + vector0.Y * vector1.Y;
		}

		/// <summary>
		/// XY平面上のベクトルとみなした外積を計算します。結果はZ成分だけを持ちます。
		/// </summary>
		public static Vector3 CrossProduct(Vector2 vector0, Vector2 vector1)
		{
			return new Vector3(0d, 0d, vector0.X * vector1.Y - vector0.Y * vector1.X);
		}

		/// <summary>
		/// 指定された点までの距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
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
				this.X /= length;
				this.Y /= length;
			}
		}

		/// <summary>
		/// 長さ1にしたベクトルを返します。ゼロベクトルはそのまま返されます。
		/// </summary>
		public static Vector2 Normalize(Vector2 vector)
		{
			vector.Normalize();
			return vector;
		}

		/// <summary>
		/// 原点を中心に反時計回りに回転します。
		/// </summary>
		public void Rotate(double angle)
		{
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			double x = this.X;
			this.X = x * cos - this.Y * sin;
			this.Y = x * sin + this.Y * cos;
		}

		/// <summary>
		/// 原点を中心に反時計回りに回転したベクトルを返します。
		/// </summary>
		public static Vector2 Rotate(Vector2 vector, double angle)
		{
			vector.Rotate(angle);
			return vector;
		}

		/// <summary>
		/// 指定された点を中心に反時計回りに回転します。
		/// </summary>
		public void RotateAt(double angle, Vector2 center)
		{
			this -= center;
			this.Rotate(angle);
			this += center;
		}

		/// <summary>
		/// 座標として行列で変換します (平行移動を含みます)。
		/// </summary>
		public void TransformPoint(Matrix2D matrix)
		{
			double x = this.X;
			this.X = x * matrix.M11 + this.Y * matrix.M21 + matrix.M31;
			this.Y = x * matrix.M12 + this.Y * matrix.M22 + matrix.M32;
		}

		/// <summary>
		/// 座標として行列で変換した値を返します。
		/// </summary>
		public static Vector2 TransformPoint(Vector2 point, Matrix2D matrix)
		{
			point.TransformPoint(matrix);
			return point;
		}

		/// <summary>
		/// 方向として行列で変換します (平行移動を含みません)。
		/// </summary>
		public void TransformVector(Matrix2D matrix)
		{
			double x = this.X;
			this.X = x * matrix.M11 + this.Y * matrix.M21;
			this.Y = x * matrix.M12 + this.Y * matrix.M22;
		}

		/// <summary>
		/// 方向として行列で変換した値を返します。
		/// </summary>
		public static Vector2 TransformVector(Vector2 vector, Matrix2D matrix)
		{
			vector.TransformVector(matrix);
			return vector;
		}

		#region 演算子

		public static Vector2 operator +(Vector2 vector0, Vector2 vector1)
		{
			return new Vector2(vector0.X + vector1.X, vector0.Y + vector1.Y);
		}

		public static Vector2 operator -(Vector2 vector0, Vector2 vector1)
		{
			return new Vector2(vector0.X - vector1.X, vector0.Y - vector1.Y);
		}

		public static Vector2 operator -(Vector2 vector)
		{
			return new Vector2(-vector.X, -vector.Y);
		}

		public static Vector2 operator *(Vector2 vector, double scale)
		{
			return new Vector2(vector.X * scale, vector.Y * scale);
		}

		public static Vector2 operator *(double scale, Vector2 vector)
		{
			return new Vector2(vector.X * scale, vector.Y * scale);
		}

		public static Vector2 operator /(Vector2 vector, double scale)
		{
			return new Vector2(vector.X / scale, vector.Y / scale);
		}

		/// <summary>
		/// 値を各成分で割ったベクトル (逆数の倍) を返します。
		/// </summary>
		public static Vector2 operator /(double scale, Vector2 vector)
		{
			return new Vector2(scale / vector.X, scale / vector.Y);
		}

		public static bool operator ==(Vector2 vector0, Vector2 vector1)
		{
			return vector0.X == vector1.X && vector0.Y == vector1.Y;
		}

		public static bool operator !=(Vector2 vector0, Vector2 vector1)
		{
			return !(vector0 == vector1);
		}

		public static implicit operator Windows.Point(Vector2 vector)
		{
			return new Windows.Point(vector.X, vector.Y);
		}

		public static explicit operator Vector2(Windows.Point point)
		{
			return new Vector2(point.X, point.Y);
		}

		public static explicit operator Windows.Vector(Vector2 vector)
		{
			return new Windows.Vector(vector.X, vector.Y);
		}

		public static explicit operator Vector2(Windows.Vector vector)
		{
			return new Vector2(vector.X, vector.Y);
		}

		/// <summary>
		/// 大きさに変換します。負の成分は<see cref="ArgumentException"/>になります。
		/// </summary>
		public static explicit operator Windows.Size(Vector2 vector)
		{
			return new Windows.Size(vector.X, vector.Y);
		}

		public static explicit operator Vector2(Windows.Size size)
		{
			return new Vector2(size.Width, size.Height);
		}

		/// <summary>
		/// Z成分を0としたベクトルに変換します。
		/// </summary>
		public static explicit operator Vector3(Vector2 vector)
		{
			return new Vector3(vector.X, vector.Y, 0d);
		}

		#endregion

		public bool Equals(Vector2 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			return this.X.GetHashCode() ^ (this.Y.GetHashCode() * 397);
		}

		#region 文字列表現

		/// <summary>
		/// "X,Y" の形式の文字列を<see cref="Vector2"/>に変換を試みます。失敗した場合はゼロベクトルが格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Vector2 value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 2, out numbers))
			{
				value = Zero;
				return false;
			}

			value = new Vector2(numbers[0], numbers[1]);
			return true;
		}

		/// <summary>
		/// "X,Y" の形式の文字列を<see cref="Vector2"/>に変換を試みます。失敗した場合はゼロベクトルが格納されます。
		/// </summary>
		public static bool TryParse(string source, out Vector2 value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.X, this.Y });
		}

		#endregion
	}
}
