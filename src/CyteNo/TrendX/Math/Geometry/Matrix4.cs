namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 三次元座標上の変換行列を表現します。
	/// </summary>
	/// <remarks>
	/// <see cref="Matrix2D"/>と同じく行ベクトルに右から掛ける形式で、
	/// 点 (x, y, z) は (x*M11 + y*M21 + z*M31 + M41, ...) に変換されます。
	/// 平行移動はM41, M42, M43に置かれ、積 a * b は a を先に適用します。
	/// </remarks>
	[Serializable]
	public struct Matrix4 : IFormattable
	{
		public double M11, M12, M13, M14;
		public double M21, M22, M23, M24;
		public double M31, M32, M33, M34;
		public double M41, M42, M43, M44;

		/// <summary>
		/// 単位行列を示します。
		/// </summary>
		public static readonly Matrix4 Identity = new Matrix4(
			1d, 0d, 0d, 0d,
			0d, 1d, 0d, 0d,
			0d, 0d, 1d, 0d,
			0d, 0d, 0d, 1d);

		private Matrix4(
			double m11, double m12, double m13, double m14,
			double m21, double m22, double m23, double m24,
			double m31, double m32, double m33, double m34,
			double m41, double m42, double m43, double m44)
		{
			this.M11 = m11; this.M12 = m12; this.M13 = m13; this.M14 = m14;
			this.M21 = m21; this.M22 = m22; this.M23 = m23; this.M24 = m24;
			this.M31 = m31; this.M32 = m32; this.M33 = m33; this.M34 = m34;
			this.M41 = m41; this.M42 = m42; this.M43 = m43; this.M44 = m44;
		}

		/// <summary>
		/// 指定された行列の複製として初期化します。
		/// </summary>
		public Matrix4(Matrix4 matrix)
		{
			this = matrix;
		}

		private double[] ToArray()
		{
			return new[]
			{
				this.M11, this.M12, this.M13, this.M14,
				this.M21, this.M22, this.M23, this.M24,
				this.M31, this.M32, this.M33, this.M34,
				this.M41, this.M42, this.M43, this.M44,
			};
		}

		private static Matrix4 FromArray(double[] m)
		{
			return new Matrix4(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
		}

		/// <summary>
		/// 単位行列である場合にtrueを取得します。
		/// </summary>
		public bool IsIdentity
		{
			get { return this == Identity; }
		}

		// Returns the determinant and the adjugate (transposed cofactors) of the matrix.
		private static double Cofactors(double[] m, out double[] inv)
		{
			inv = new double[16];
			inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
			inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
			inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
			inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
			inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
			inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
			inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
			inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
			inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
			inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
			inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
			inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
			inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
			inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
			inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
			inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];
			return m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
		}

		/// <summary>
		/// この行列を逆行列に変換します。
		/// </summary>
		/// <remarks>
		/// <see cref="Matrix2D.Invert"/>と同じく、逆変換ができないときは単位行列になります。
		/// </remarks>
		public void Invert()
		{
			double[] inv;
			double det = Cofactors(this.ToArray(), out inv);
			if (det == 0d || double.IsNaN(det) || double.IsInfinity(det))
			{
				this = Identity;
				return;
			}

			for (int i = 0; i < 16; i++)
			{
				inv[i] /= det;
			}

			this = FromArray(inv);
		}

		/// <summary>
		/// 行列の積を計算します。<paramref name="matrix0"/>が先に適用されます。
		/// </summary>
		public static Matrix4 operator *(Matrix4 matrix0, Matrix4 matrix1)
		{
			var a = matrix0.ToArray();
			var b = matrix1.ToArray();
			var r = new double[16];
			for (int row = 0; row < 4; row++)
			{
				for (int column = 0; column < 4; column++)
				{
					double sum = 0d;
					for (int k = 0; k < 4; k++)
					{
						sum += a[row * 4 + k] * b[k * 4 + column];
					}

					r[row * 4 + column] = sum;
				}
			}

			return FromArray(r);
		}

		public static bool operator ==(Matrix4 matrix0, Matrix4 matrix1)
		{
			var a = matrix0.ToArray();
			var b = matrix1.ToArray();
			for (int i = 0; i < 16; i++)
			{
				if (a[i] != b[i])
				{
					return false;
				}
			}

			return true;
		}

		public static bool operator !=(Matrix4 matrix0, Matrix4 matrix1)
		{
			return !(matrix0 == matrix1);
		}

		public override bool Equals(object obj)
		{
			return obj is Matrix4 && this == (Matrix4)obj;
		}

		public override int GetHashCode()
		{
			int hash = 17;
			foreach (var value in this.ToArray())
			{
				hash = hash * 31 + value.GetHashCode();
			}

			return hash;
		}

		/// <summary>
		/// XY平面上の変換を、Z成分を変えない三次元の変換に変換します。
		/// </summary>
		public static explicit operator Matrix4(Matrix2D matrix)
		{
			return new Matrix4(
				matrix.M11, matrix.M12, 0d, 0d,
				matrix.M21, matrix.M22, 0d, 0d,
				0d, 0d, 1d, 0d,
				matrix.M31, matrix.M32, 0d, 1d);
		}

		#region 変換行列の生成

		public static Matrix4 Translation(double x, double y, double z)
		{
			var result = Identity;
			result.M41 = x;
			result.M42 = y;
			result.M43 = z;
			return result;
		}

		public static Matrix4 Translation(Vector3 translation)
		{
			return Translation(translation.X, translation.Y, translation.Z);
		}

		public static Matrix4 Scaling(double x, double y, double z)
		{
			var result = Identity;
			result.M11 = x;
			result.M22 = y;
			result.M33 = z;
			return result;
		}

		public static Matrix4 Scaling(Vector3 scale)
		{
			return Scaling(scale.X, scale.Y, scale.Z);
		}

		public static Matrix4 Scaling(double scale)
		{
			return Scaling(scale, scale, scale);
		}

		/// <summary>
		/// 指定した位置を固定して拡大縮小する行列を生成します。
		/// </summary>
		public static Matrix4 ScalingAt(Vector3 scale, Vector3 origin)
		{
			return Translation(-origin) * Scaling(scale) * Translation(origin);
		}

		public static Matrix4 ScalingAt(double scale, Vector3 origin)
		{
			return ScalingAt(new Vector3(scale, scale, scale), origin);
		}

		/// <summary>
		/// X軸のまわりに右手系で回転する行列を生成します。
		/// </summary>
		public static Matrix4 RotationX(double angle)
		{
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			var result = Identity;
			result.M22 = cos;
			result.M23 = sin;
			result.M32 = -sin;
			result.M33 = cos;
			return result;
		}

		/// <summary>
		/// Y軸のまわりに右手系で回転する行列を生成します。
		/// </summary>
		public static Matrix4 RotationY(double angle)
		{
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			var result = Identity;
			result.M11 = cos;
			result.M13 = -sin;
			result.M31 = sin;
			result.M33 = cos;
			return result;
		}

		/// <summary>
		/// Z軸のまわりに右手系で回転する行列を生成します。
		/// </summary>
		public static Matrix4 RotationZ(double angle)
		{
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			var result = Identity;
			result.M11 = cos;
			result.M12 = sin;
			result.M21 = -sin;
			result.M22 = cos;
			return result;
		}

		/// <summary>
		/// 四元数の表す回転の行列を生成します。
		/// </summary>
		public static Matrix4 Rotation(Quaternion rotation)
		{
			double x = rotation.X, y = rotation.Y, z = rotation.Z, w = rotation.W;
			var result = Identity;
			result.M11 = 1d - 2d * (y * y + z * z);
			result.M12 = 2d * (x * y + z * w);
			result.M13 = 2d * (x * z - y * w);
			result.M21 = 2d * (x * y - z * w);
			result.M22 = 1d - 2d * (x * x + z * z);
			result.M23 = 2d * (y * z + x * w);
			result.M31 = 2d * (x * z + y * w);
			result.M32 = 2d * (y * z - x * w);
			result.M33 = 1d - 2d * (x * x + y * y);
			return result;
		}

		/// <summary>
		/// 原点と三つの軸ベクトルから、局所座標を全体座標に移す行列を生成します。
		/// </summary>
		public static Matrix4 FromOriginAxes(Vector3 origin, Vector3 axisX, Vector3 axisY, Vector3 axisZ)
		{
			return new Matrix4(
				axisX.X, axisX.Y, axisX.Z, 0d,
				axisY.X, axisY.Y, axisY.Z, 0d,
				axisZ.X, axisZ.Y, axisZ.Z, 0d,
				origin.X, origin.Y, origin.Z, 1d);
		}

		/// <summary>
		/// 視点から指定された方向を見るビュー行列を生成します。
		/// </summary>
		/// <remarks>
		/// ビュー座標は右手系で、X軸が右、Y軸が<paramref name="up"/>側、視線は-Z方向です。
		/// </remarks>
		public static Matrix4 Look(Vector3 origin, Vector3 direction, Vector3 up)
		{
			var forward = Vector3.Normalize(direction);
			var right = Vector3.Normalize(Vector3.CrossProduct(forward, up));
			var upward = Vector3.CrossProduct(right, forward);
			var rotation = new Matrix4(
				right.X, upward.X, -forward.X, 0d,
				right.Y, upward.Y, -forward.Y, 0d,
				right.Z, upward.Z, -forward.Z, 0d,
				0d, 0d, 0d, 1d);
			return Translation(-origin) * rotation;
		}

		/// <summary>
		/// 視点と、Z軸を上とした方位角 (X軸から反時計回り) と仰角からビュー行列を生成します。
		/// </summary>
		public static Matrix4 Look(Vector3 origin, double yaw, double pitch)
		{
			double cosPitch = Math.Cos(pitch), sinPitch = Math.Sin(pitch);
			double cosYaw = Math.Cos(yaw), sinYaw = Math.Sin(yaw);
			var direction = new Vector3(cosPitch * cosYaw, cosPitch * sinYaw, sinPitch);
			var up = new Vector3(-sinPitch * cosYaw, -sinPitch * sinYaw, cosPitch);
			return Look(origin, direction, up);
		}

		/// <summary>
		/// 右手系の透視射影行列を生成します。視点からの距離<paramref name="near"/>の面で奥行き0、
		/// <paramref name="far"/>の面で奥行き1になります (Direct3D の奥行きの範囲)。
		/// </summary>
		/// <param name="fieldOfView">縦方向の視野角 (ラジアン)。</param>
		/// <param name="aspect">幅を高さで割った値。</param>
		/// <param name="near">手前の面までの距離。</param>
		/// <param name="far">奥の面までの距離。</param>
		public static Matrix4 PerspectiveProjection(double fieldOfView, double aspect, double near, double far)
		{
			double yScale = 1d / Math.Tan(fieldOfView / 2d);
			var result = new Matrix4();
			result.M11 = yScale / aspect;
			result.M22 = yScale;
			result.M33 = far / (near - far);
			result.M34 = -1d;
			result.M43 = near * far / (near - far);
			return result;
		}

		/// <summary>
		/// 右手系の平行射影行列を生成します。視点からの距離<paramref name="near"/>の面で奥行き0、
		/// <paramref name="far"/>の面で奥行き1になり、画面の大きさの範囲がXY共に-1から1になります。
		/// </summary>
		public static Matrix4 OrthogonalProjection(Vector2 screenSize, double near, double far)
		{
			var result = Identity;
			result.M11 = 2d / screenSize.X;
			result.M22 = 2d / screenSize.Y;
			result.M33 = 1d / (near - far);
			result.M43 = near / (near - far);
			return result;
		}

		#endregion

		#region 文字列表現

		/// <summary>
		/// 16個の値 (M11, M12, ..., M44 の順) の文字列を<see cref="Matrix4"/>に変換を試みます。失敗した場合は単位行列が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Matrix4 value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 16, out numbers))
			{
				value = Identity;
				return false;
			}

			value = FromArray(numbers);
			return true;
		}

		public static bool TryParse(string source, out Matrix4 value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, this.ToArray());
		}

		#endregion
	}
}
