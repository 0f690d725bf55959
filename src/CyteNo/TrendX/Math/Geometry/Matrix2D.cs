namespace CyteNo.TrendX.Math.Geometry
{
	using System;
	using CyteNo.TrendX.Framework;
	using Media = System.Windows.Media;

	/// <summary>
	/// 二次元座標上の変換行列を表現し、一般的な行列に用いられる演算の実装を提供します。
	/// </summary>
	public struct Matrix2D : IFormattable
	{
		/// <summary>
		/// 単位行列を表現する値を取得します。
		/// </summary>
		public static readonly Matrix2D Identity;

		/// <summary>
		/// The storage is a WPF Matrix, and WPF reads a default Matrix as the identity, so a
		/// default Matrix2D also acts as the identity.
		/// </summary>
		private Media.Matrix value;

		private Matrix2D(Media.Matrix value)
		{
			this.value = value;
		}

		/// <summary>
		/// 各成分の値を指定して<see cref="Matrix2D"/>を初期化します。
		/// </summary>
		public Matrix2D(double m11, double m12, double m21, double m22, double m31, double m32)
			: this(new Media.Matrix(m11, m12, m21, m22, m31, m32))
		{
		}

		/// <summary>
		/// <see cref="Matrix2D"/>を
		/// 「<see cref="Media.Matrix"/>」型に変換します。
		/// </summary>
		public static implicit operator Media.Matrix(Matrix2D matrix3)
		{
			return matrix3.value;
		}

		/// <summary>
		/// 「<see cref="Media.Matrix"/>」を<see cref="Matrix2D"/>
		/// に変換します。
		/// </summary>
		public static implicit operator Matrix2D(Media.Matrix matrix)
		{
			return new Matrix2D(matrix);
		}

		/// <summary>
		/// 変換行列に対して、もうひとつの<see cref="Matrix2D"/>の乗算を行います。
		/// </summary>
		public static Matrix2D operator *(Matrix2D matrix0, Matrix2D matrix1)
		{
			// WPF multiplies with row vectors, so matrix0 applies first. For example, Scaling(2) *
			// Translation(10, 0) maps (1, 0) to (12, 0).
			return matrix0.value * matrix1.value;
		}

		internal Media.Matrix Value
		{
			get { return value; }
		}

		/// <summary>
		/// 1行1列成分の値を、取得または設定します。
		/// </summary>
		public double M11
		{
			get { return value.M11; }
			// Matrix2D is a value type, so a setter changes only the copy it is called on.
			set { this.value.M11 = value; }
		}

		/// <summary>
		/// 1行2列成分の値を、取得または設定します。
		/// </summary>
		public double M12
		{
			get { return value.M12; }
			set { this.value.M12 = value; }
		}

		/// <summary>
		/// 2行1列成分の値を、取得または設定します。
		/// </summary>
		public double M21
		{
			get { return value.M21; }
			set { this.value.M21 = value; }
		}

		/// <summary>
		/// 2行2列成分の値を、取得または設定します。
		/// </summary>
		public double M22
		{
			get { return value.M22; }
			set { this.value.M22 = value; }
		}

		/// <summary>
		/// 3行1列成分の値を、取得または設定します。
		/// </summary>
		/// <remarks>
		/// 実装内では、<see cref="Media.Matrix.OffsetX"/>を用いています。
		/// </remarks>
		public double M31
		{
			// M31 and M32 form the translation row, so a point (x, y) maps to (x*M11 + y*M21 +
			// M31, x*M12 + y*M22 + M32).
			get { return value.OffsetX; }
			set { this.value.OffsetX = value; }
		}

		/// <summary>
		/// 3行2列成分の値を、取得または設定します。
		/// </summary>
		/// <remarks>
		/// 実装内では、<see cref="Media.Matrix.OffsetY"/>を用いています。
		/// </remarks>
		public double M32
		{
			get { return value.OffsetY; }
			set { this.value.OffsetY = value; }
		}

		/// <summary>
		/// 1行あたりの値を、取得または設定します。
		/// </summary>
		public Vector2 Row1
		{
			get { return new Vector2(this.M11, this.M12); }
			set { this.M11 = value.X; this.M12 = value.Y; }
		}

		/// <summary>
		/// 2行あたりの値を、取得または設定します。
		/// </summary>
		public Vector2 Row2
		{
			get { return new Vector2(this.M21, this.M22); }
			set { this.M21 = value.X; this.M22 = value.Y; }
		}

		/// <summary>
		/// 3行あたりの値を、取得または設定します。
		/// </summary>
		public Vector2 Row3
		{
			// Row3 is the translation, not part of the linear map.
			get { return new Vector2(this.M31, this.M32); }
			set { this.M31 = value.X; this.M32 = value.Y; }
		}

		/// <summary>
		/// 1列あたりの値を、取得または設定します。
		/// </summary>
		public Vector3 Column1
		{
			// The Z component of each column is its translation entry.
			get { return new Vector3(this.M11, this.M21, this.M31); }
			set { this.M11 = value.X; this.M21 = value.Y; this.M31 = value.Z; }
		}

		/// <summary>
		/// 2列あたりの値を、取得または設定します。
		/// </summary>
		public Vector3 Column2
		{
			get { return new Vector3(this.M12, this.M22, this.M32); }
			set { this.M12 = value.X; this.M22 = value.Y; this.M32 = value.Z; }
		}

		/// <summary>
		/// 単位行列である場合に<c>true</c>、
		/// そうでない場合に<c>false</c>
		/// を取得します。
		/// </summary>
		public bool IsIdentity
		{
			get { return value.IsIdentity; }
		}

		/// <summary>
		/// 正規直交行列である場合に<c>true</c>、
		/// そうでない場合に<c>false</c>
		/// を取得します。
		/// </summary>
		public bool IsOrthogonal
		{
			get
			{
				// The comparison is exact, with no tolerance. It is true only for the forms [[a,
				// b], [-b, a]] or [[a, b], [b, -a]].
				if (M22 == M11)
				{
					return M12 == -M21;
				}
				else if (M22 == -M11)
				{
					return M12 == M21;
				}

				return false;
			}
		}

		/// <summary>
		/// 逆行列が存在する場合に<c>true</c>、
		/// そうでない場合に<c>false</c>
		/// を取得します。
		/// </summary>
		public bool IsInvertible
		{
			get { return this.value.HasInverse; }
		}

		/// <summary>
		/// このインスタンスの値を文字列表現と等価な
		/// 文字列に現在の値の表現を変換します。
		/// </summary>
		/// <param name="format">使用する書式指定子を含む<see cref="String"/>。</param>
		/// <returns><paramref name="format"/>の値と現在のカルチャを
		/// 使用するこのインスタンスの値の文字列表現。</returns>
		public string ToString(string format)
		{
			return ToString(format, null);
		}

		#region データ読み込み処理

		/// <summary>
		/// 指定された<see cref="String"/>を、等価な<see cref="Matrix2D"/>に変換を試みます。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <param name="provider">文字列表現を提供するオブジェクト。</param>
		/// <param name="value">変換に成功した場合、<paramref name="source"/>により表現される値、
		/// あるいは変換に失敗した場合単位行列が格納されます。</param>
		/// <returns>変換に成功した場合にはtrue、変換に失敗した場合にはfalseが返却されます。</returns>
		/// <remarks>
		/// <para>文字列の形式は、double型の値6個を解析の対象とする
		/// <see cref="DoubleCollectionType.TryParse(String, IFormatProvider, Int32, Double[])"/>
		/// で使用可能な文字列の形式と同じです。</para>
		/// <para>値の並びは「<see cref="ToString(String, IFormatProvider)"/>」で返却される文字列と同じく、
		/// M11, M12, M21, M22, M31, M32 の順です。</para>
		/// </remarks>
		public static bool TryParse(string source, IFormatProvider provider, out Matrix2D value)
		{
			// Exactly six numbers are read, in the same order ToString writes them.
			const int NumberCount = 6;
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, NumberCount, out numbers))
			{
				// On failure the out value is the identity, not an all-zero matrix.
				value = Identity;
				return false;
			}

			value = new Matrix2D(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4], numbers[5]);
			return true;
		}

		/// <summary>
		/// 指定された<see cref="String"/>を、等価な<see cref="Matrix2D"/>に変換を試みます。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <param name="value">変換に成功した場合、<paramref name="source"/>により表現される値、
		/// あるいは変換に失敗した場合単位行列が格納されます。</param>
		/// <returns>変換に成功した場合にはtrue、変換に失敗した場合にはfalseが返却されます。</returns>
		/// <remarks>
		/// <para>文字列の形式は「<see cref="TryParse(String, IFormatProvider, out Matrix2D)"/>」を参照してください。</para>
		/// </remarks>
		public static bool TryParse(string source, out Matrix2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 指定された文字列で表現された情報を、等価な
		/// <see cref="Matrix2D"/>に変換します。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <param name="provider">文字列表現を提供するオブジェクト。</param>
		/// <returns>指定された文字列と等価な行列。</returns>
		/// <exception cref="FormatException"><paramref name="source"/>が、有効な形式でありません。</exception>
		/// <remarks>
		/// <para>文字列の形式は「<see cref="TryParse(String, IFormatProvider, out Matrix2D)"/>」を参照してください。</para>
		/// </remarks>
		public static Matrix2D Parse(string source, IFormatProvider provider)
		{
			Matrix2D value;
			if (!TryParse(source, provider, out value))
			{
				throw new FormatException();
			}

			return value;
		}

		/// <summary>
		/// 指定された文字列で表現された情報を、等価な
		/// <see cref="Matrix2D"/>に変換します。
		/// </summary>
		/// <param name="source">変換する文字列。</param>
		/// <returns>指定された文字列と等価な行列。</returns>
		/// <exception cref="FormatException"><paramref name="source"/>が、有効な形式でありません。</exception>
		/// <remarks>
		/// <para>文字列の形式は「<see cref="TryParse(String, IFormatProvider, out Matrix2D)"/>」を参照してください。</para>
		/// </remarks>
		public static Matrix2D Parse(string source)
		{
			return Parse(source, null);
		}

		/// <summary>
		/// 3行ベクトルから<see cref="Matrix2D"/>を生成します。
		/// </summary>
		public static Matrix2D FromRows(Vector2 row1, Vector2 row2, Vector2 row3)
		{
			// The third row becomes the offsets M31 and M32.
			return new Matrix2D(
				row1.X, row1.Y,
				row2.X, row2.Y,
				row3.X, row3.Y);
		}

		/// <summary>
		/// 2列ベクトルから<see cref="Matrix2D"/>を生成します。
		/// </summary>
		public static Matrix2D FromColumns(Vector3 column1, Vector3 column2)
		{
			// The Z components of the columns become the translation.
			return new Matrix2D(
				column1.X, column2.X,
				column1.Y, column2.Y,
				column1.Z, column2.Z);
		}

		/// <summary>
		/// 原点と、方向ベクトルから<see cref="Matrix2D"/>を生成します。
		/// </summary>
		public static Matrix2D FromOriginAxes(Vector2 origin, Vector2 axisX, Vector2 axisY)
		{
			// Local (1, 0) maps to origin + axisX and (0, 1) maps to origin + axisY. With origin
			// (5, 5) and axisX (0, 1), local (1, 0) maps to (5, 6).
			return new Matrix2D(
				axisX.X, axisX.Y,
				axisY.X, axisY.Y,
				origin.X, origin.Y);
		}

		/// <summary>
		/// 原点と、方向ベクトルから生成した<see cref="Matrix2D"/>の逆行列を生成します。
		/// </summary>
		public static Matrix2D FromInverseOriginAxes(Vector2 origin, Vector2 axisX, Vector2 axisY)
		{
			Matrix2D result = Matrix2D.FromOriginAxes(origin, axisX, axisY);
			// Invert never throws, so axes that cannot be inverted give the identity.
			result.Invert();
			return result;
		}

		#endregion

		#region 変換処理

		/// <summary>
		/// x軸、y軸方向に指定した比率だけ座標系を拡大縮小する
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D Scaling(double scaleX, double scaleY)
		{
			var value = Media.Matrix.Identity;
			value.Scale(scaleX, scaleY);
			return value;
		}

		/// <summary>
		/// x軸、y軸方向に指定した比率だけ座標系を拡大縮小する
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D Scaling(Vector2 scale)
		{
			return Scaling(scale.X, scale.Y);
		}

		/// <summary>
		/// x軸、y軸方向に指定した比率だけ座標系を拡大縮小する
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D Scaling(double scale)
		{
			return Scaling(scale, scale);
		}

		/// <summary>
		/// 指定した位置からx軸、y軸方向に指定した比率だけ座標系を拡大縮小する
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D ScalingAt(double scaleX, double scaleY, Vector2 origin)
		{
			var value = Media.Matrix.Identity;
			// The origin stays fixed. For example, ScalingAt(2, (1, 1)) maps (3, 1) to (5, 1).
			value.ScaleAt(scaleX, scaleY, origin.X, origin.Y);
			return value;
		}

		/// <summary>
		/// 指定した位置からx軸、y軸方向に指定した比率だけ座標系を拡大縮小する
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D ScalingAt(Vector2 scale, Vector2 origin)
		{
			return ScalingAt(scale.X, scale.Y, origin);
		}

		/// <summary>
		/// 指定した位置からx軸、y軸方向に指定した比率だけ座標系を拡大縮小する
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D ScalingAt(double scale, Vector2 origin)
		{
			return ScalingAt(scale, scale, origin);
		}

		/// <summary>
		/// 平面上の軸を指定した角度だけ回転させる
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D Rotation(double angle)
		{
			// Angles here are in radians. An exact zero returns Identity directly, without any
			// trigonometry.
			if (angle == 0d)
			{
				return Identity;
			}

			var value = Media.Matrix.Identity;
			// WPF Rotate takes degrees.
			value.Rotate(angle.ToDegree());
			return value;
		}

		/// <summary>
		/// 指定した位置を中心に平面上の軸を
		/// 指定した角度だけ回転させる行列を生成します。
		/// </summary>
		public static Matrix2D RotationAt(double angle, Vector2 origin)
		{
			if (angle == 0d)
			{
				return Identity;
			}

			var value = Media.Matrix.Identity;
			// WPF RotateAt takes degrees and keeps origin fixed.
			value.RotateAt(angle.ToDegree(), origin.X, origin.Y);
			return value;
		}

		/// <summary>
		/// 平面上の軸を指定した距離だけx軸、y軸方向に平行移動させる
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D Translation(double translationX, double translationY)
		{
			var value = Media.Matrix.Identity;
			value.Translate(translationX, translationY);
			return value;
		}

		/// <summary>
		/// 平面上の軸を指定した距離だけx軸、y軸方向に平行移動させる
		/// 行列を生成します。
		/// </summary>
		public static Matrix2D Translation(Vector2 translation)
		{
			return Translation(translation.X, translation.Y);
		}

		/// <summary>
		/// この行列を逆行列に変換します。
		/// </summary>
		/// <remarks>
		/// <para>そのまま逆変換できない場合は、平行移動と拡大縮小で値を調整したうえで
		/// 再度逆変換を試みます。</para>
		/// <para>それでも逆変換ができないときは単位行列になります。</para>
		/// </remarks>
		public void Invert()
		{
			try
			{
				// WPF Matrix.Invert throws when the matrix has no inverse, and the catch then
				// retries on a rescaled value.
				this.value.Invert();
			}
			catch
			{
				try
				{
					// Dividing by the larger of |M11| and |M22| brings that entry to magnitude 1.
					// For example, M11 = 1e-6 and M22 = 4e-7 give invScale 1e6 and entries 1 and
					// 0.4. If both are zero, invScale is infinite.
					double m11Abs = Math.Abs(this.value.M11);
					double m22Abs = Math.Abs(this.value.M22);
					double maxScale = Math.Max(m11Abs, m22Abs);
					double invScale = 1 / maxScale;
					double inverseOffsetX = -this.value.OffsetX;
					double inverseOffsetY = -this.value.OffsetY;
					// Appending this translation brings both offsets to zero before scaling.
					this.value.Translate(inverseOffsetX, inverseOffsetY);
					this.value.Scale(invScale, invScale);
					this.value.Invert();
					// With A as the original, the value is now inv(A * T * S) = inv(S) * inv(T) *
					// inv(A). Prepending S and then T cancels both factors and leaves inv(A), so
					// this order must stay.
					this.value.ScalePrepend(invScale, invScale);
					this.value.TranslatePrepend(inverseOffsetX, inverseOffsetY);
				}
				catch
				{
					// When the retry also fails, the matrix becomes the identity, so a failed
					// inversion looks the same as an identity input. Test IsInvertible first when
					// the difference matters.
					this = Identity;
				}
			}
		}
		#endregion

		#region ToString Implementation

		/// <summary>
		/// このインスタンスの値を文字列表現と等価な
		/// 文字列に現在の値の表現を変換します。
		/// </summary>
		/// <returns>このインスタンスの値の文字列表現。</returns>
		public override string ToString()
		{
			return ToString(null, null);
		}

		/// <summary>
		/// このインスタンスの値を文字列表現と等価な
		/// 文字列に現在の値の表現を変換します。
		/// </summary>
		/// <param name="format">使用する書式指定子を含む<see cref="String"/>。</param>
		/// <param name="provider">現在のインスタンスの書式情報の提供を行うインターフェイスの実装。</param>
		/// <returns><paramref name="format"/>の値と現在のカルチャを
		/// 使用するこのインスタンスの値の文字列表現。</returns>
		public string ToString(string format, IFormatProvider provider)
		{
			// This is the same order TryParse reads, so the text parses back to the same
			// components when the format keeps enough digits.
			var values = new[]
			{
				this.M11,
				this.M12,
				this.M21,
				this.M22,
				this.M31,
				this.M32,
			};

			return DoubleCollectionType.ToString(format, provider, values);
		}
		#endregion

		static Matrix2D()
		{
			// TryParse and Invert fall back to this value.
			Identity = new Matrix2D(Media.Matrix.Identity);
		}
	}
}
