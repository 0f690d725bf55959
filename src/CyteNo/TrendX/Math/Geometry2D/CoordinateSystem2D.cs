namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 原点、角度、拡大率で表す二次元の局所座標系を表現します。
	/// </summary>
	/// <remarks>
	/// 局所座標は拡大、回転 (反時計回り)、原点への平行移動の順に全体座標へ移されます。
	/// </remarks>
	[Serializable]
	public struct CoordinateSystem2D : IFormattable
	{
		/// <summary>
		/// 全体座標での原点を示します。
		/// </summary>
		public Vector2 Origin;

		/// <summary>
		/// X軸の角度 (ラジアン) を示します。
		/// </summary>
		public double Angle;

		/// <summary>
		/// X軸、Y軸方向の拡大率を示します。
		/// </summary>
		public Vector2 Scaling;

		/// <summary>
		/// 全体座標系と同じ座標系を示します。
		/// </summary>
		public static readonly CoordinateSystem2D Identity = new CoordinateSystem2D(Vector2.Zero, 0d, 1d);

		public CoordinateSystem2D(Vector2 origin, double angle, Vector2 scaling)
		{
			this.Origin = origin;
			this.Angle = angle;
			this.Scaling = scaling;
		}

		/// <summary>
		/// 縦横同じ拡大率で初期化します。
		/// </summary>
		public CoordinateSystem2D(Vector2 origin, double angle, double scaling)
			: this(origin, angle, new Vector2(scaling, scaling))
		{
		}

		/// <summary>
		/// 全体座標系と同じかどうかを取得します。
		/// </summary>
		public bool IsIdentity
		{
			get { return this.Origin.IsZero && this.Angle == 0d && this.Scaling.X == 1d && this.Scaling.Y == 1d; }
		}

		/// <summary>
		/// 局所座標を全体座標に移す行列を取得します。
		/// </summary>
		public Matrix2D LocalToWorldMatrix
		{
			get { return Matrix2D.Scaling(this.Scaling) * Matrix2D.Rotation(this.Angle) * Matrix2D.Translation(this.Origin); }
		}

		/// <summary>
		/// 全体座標を局所座標に移す行列を取得します。
		/// </summary>
		public Matrix2D WorldToLocalMatrix
		{
			get { return this.Matrix.WorldToLocal; }
		}

		/// <summary>
		/// 局所座標と全体座標の間の行列の組を取得します。
		/// </summary>
		public MatrixPair2D Matrix
		{
			get { return MatrixPair2D.FromLocalToWorld(this.LocalToWorldMatrix); }
		}

		#region 文字列表現

		/// <summary>
		/// "原点X,原点Y,角度,拡大率X,拡大率Y" (角度は度単位) の形式の文字列を<see cref="CoordinateSystem2D"/>に変換を試みます。
		/// 失敗した場合は<see cref="Identity"/>が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out CoordinateSystem2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 5, out numbers))
			{
				value = Identity;
				return false;
			}

			value = new CoordinateSystem2D(new Vector2(numbers[0], numbers[1]), numbers[2].ToRadian(), new Vector2(numbers[3], numbers[4]));
			return true;
		}

		public static bool TryParse(string source, out CoordinateSystem2D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.X, this.Origin.Y, this.Angle.ToDegree(), this.Scaling.X, this.Scaling.Y });
		}

		#endregion
	}
}
