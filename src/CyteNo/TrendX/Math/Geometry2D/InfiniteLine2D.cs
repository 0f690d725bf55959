namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 両端または片端が無限に延びる二次元の直線 (または半直線、線分) を表現します。
	/// </summary>
	/// <remarks>
	/// <see cref="Origin"/>と<see cref="Vector"/>は<see cref="Line2D"/>と同じく始点と方向を表し、
	/// <see cref="StartIsInfinite"/>なら始点の側へ、<see cref="EndIsInfinite"/>なら終点の側へ無限に延びます。
	/// </remarks>
	[Serializable]
	public struct InfiniteLine2D : IFormattable
	{
		public Vector2 Origin;

		public Vector2 Vector;

		/// <summary>
		/// 始点の側が無限に延びるかどうかを示します。
		/// </summary>
		public bool StartIsInfinite;

		/// <summary>
		/// 終点の側が無限に延びるかどうかを示します。
		/// </summary>
		public bool EndIsInfinite;

		public InfiniteLine2D(Vector2 origin, Vector2 vector, bool startIsInfinite, bool endIsInfinite)
		{
			this.Origin = origin;
			this.Vector = vector;
			this.StartIsInfinite = startIsInfinite;
			this.EndIsInfinite = endIsInfinite;
		}

		/// <summary>
		/// 点と方向から、両側に無限に延びる直線を生成します。
		/// </summary>
		public InfiniteLine2D(Vector2 origin, Vector2 vector)
			: this(origin, vector, true, true)
		{
		}

		/// <summary>
		/// 二点を通り、両側に無限に延びる直線を生成します。
		/// </summary>
		public static InfiniteLine2D FromStartEnd(Vector2 start, Vector2 end)
		{
			return new InfiniteLine2D(start, end - start);
		}

		public Vector2 Start
		{
			get { return this.Origin; }
		}

		public Vector2 End
		{
			get { return this.Origin + this.Vector; }
		}

		/// <summary>
		/// 始点と終点の間の線分を取得します。
		/// </summary>
		public Line2D GetLine()
		{
			return new Line2D(this.Origin, this.Vector);
		}

		/// <summary>
		/// 座標軸に平行な外接矩形を取得します。無限に延びる側があればnullです。
		/// </summary>
		public Rect2D? Bounds
		{
			get
			{
				if (this.StartIsInfinite || this.EndIsInfinite)
				{
					return null;
				}

				return this.GetLine().Bounds;
			}
		}

		// The parameter range of the line: 0 at the start, 1 at the end.
		private double MinParameter
		{
			get { return this.StartIsInfinite ? double.NegativeInfinity : 0d; }
		}

		private double MaxParameter
		{
			get { return this.EndIsInfinite ? double.PositiveInfinity : 1d; }
		}

		/// <summary>
		/// 指定された点までの最短距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			double square = this.Vector.SquareLength;
			if (square == 0d)
			{
				return point.GetDistance(this.Origin);
			}

			double t = Vector2.DotProduct(point - this.Origin, this.Vector) / square;
			t = Math.Max(this.MinParameter, Math.Min(this.MaxParameter, t));
			return point.GetDistance(this.Origin + this.Vector * t);
		}

		/// <summary>
		/// 指定された線分と交わるかどうかを判定します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			double cross = Line2D.Cross(this.Vector, line.Vector);
			var d = line.Origin - this.Origin;
			if (RealType.IsTiny(cross))
			{
				if (!RealType.IsTiny(Line2D.Cross(d, this.Vector)))
				{
					return false;
				}

				// Collinear: some point of the segment must fall within the parameter range.
				double square = this.Vector.SquareLength;
				if (square == 0d)
				{
					return false;
				}

				double t0 = Vector2.DotProduct(line.Start - this.Origin, this.Vector) / square;
				double t1 = Vector2.DotProduct(line.End - this.Origin, this.Vector) / square;
				return Math.Max(Math.Min(t0, t1), this.MinParameter) <= Math.Min(Math.Max(t0, t1), this.MaxParameter);
			}

			double s = Line2D.Cross(d, line.Vector) / cross;
			double u = Line2D.Cross(d, this.Vector) / cross;
			double tolerance = RealType.TinyValue;
			return s >= this.MinParameter - tolerance && s <= this.MaxParameter + tolerance && u >= -tolerance && u <= 1d + tolerance;
		}

		/// <summary>
		/// 指定された直線と交わる点を取得します。
		/// </summary>
		/// <returns>交点。平行なとき、または交点がどちらかの直線の範囲の外にあるときはnull。</returns>
		public Vector2? Intersect(InfiniteLine2D other)
		{
			double cross = Line2D.Cross(this.Vector, other.Vector);
			if (RealType.IsTiny(cross))
			{
				return null;
			}

			var d = other.Origin - this.Origin;
			double s = Line2D.Cross(d, other.Vector) / cross;
			double u = Line2D.Cross(d, this.Vector) / cross;
			double tolerance = RealType.TinyValue;
			if (s < this.MinParameter - tolerance || s > this.MaxParameter + tolerance
				|| u < other.MinParameter - tolerance || u > other.MaxParameter + tolerance)
			{
				return null;
			}

			return this.Origin + this.Vector * s;
		}

		/// <summary>
		/// 回転した矩形に含まれるかどうかを判定します。無限に延びる側があれば含まれません。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			return !this.StartIsInfinite && !this.EndIsInfinite && this.GetLine().IsContainedBy(rotatedRect);
		}

		/// <summary>
		/// 矩形の内側の部分に切り詰めます。切り詰めた後は両端とも有限の線分になります。
		/// </summary>
		/// <returns>矩形と交わればtrue。交わらなければfalseで、この直線は変更されません。</returns>
		public bool ClipWith(Rect2D rect)
		{
			if (rect.IsEmpty || this.Vector.IsZero)
			{
				return false;
			}

			double t0 = this.MinParameter, t1 = this.MaxParameter;
			if (!Line2D.ClipParameters(this.Origin, this.Vector, rect, ref t0, ref t1))
			{
				return false;
			}

			this = new InfiniteLine2D(this.Origin + this.Vector * t0, this.Vector * (t1 - t0), false, false);
			return true;
		}

		/// <summary>
		/// 行列で変換します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			this.Origin.TransformPoint(matrix);
			this.Vector.TransformVector(matrix);
		}

		#region 文字列表現

		/// <summary>
		/// "始点X,始点Y,ベクトルX,ベクトルY,始点側,終点側" (無限に延びる側は1、そうでなければ0) の形式の文字列を
		/// <see cref="InfiniteLine2D"/>に変換を試みます。失敗した場合は既定値が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out InfiniteLine2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 6, out numbers))
			{
				value = default(InfiniteLine2D);
				return false;
			}

			value = new InfiniteLine2D(new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]), numbers[4] != 0d, numbers[5] != 0d);
			return true;
		}

		public static bool TryParse(string source, out InfiniteLine2D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[]
			{
				this.Origin.X, this.Origin.Y, this.Vector.X, this.Vector.Y,
				this.StartIsInfinite ? 1d : 0d, this.EndIsInfinite ? 1d : 0d,
			});
		}

		#endregion
	}
}
