namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using Windows = System.Windows;

	/// <summary>
	/// 二次元の線分を、始点と始点から終点へのベクトルで表現します。
	/// </summary>
	[Serializable]
	public struct Line2D : IFormattable
	{
		/// <summary>
		/// 始点を示します。
		/// </summary>
		public Vector2 Origin;

		/// <summary>
		/// 始点から終点へのベクトルを示します。
		/// </summary>
		public Vector2 Vector;

		public Line2D(Vector2 origin, Vector2 vector)
		{
			this.Origin = origin;
			this.Vector = vector;
		}

		/// <summary>
		/// 始点の座標とベクトルの成分から初期化します。
		/// </summary>
		public Line2D(double originX, double originY, double vectorX, double vectorY)
			: this(new Vector2(originX, originY), new Vector2(vectorX, vectorY))
		{
		}

		/// <summary>
		/// 始点と終点から線分を生成します。
		/// </summary>
		public static Line2D FromStartEnd(Vector2 start, Vector2 end)
		{
			return new Line2D(start, end - start);
		}

		#region プロパティ

		public Vector2 Start
		{
			get { return this.Origin; }
		}

		public Vector2 End
		{
			get { return this.Origin + this.Vector; }
		}

		public Vector2 Center
		{
			get { return this.Origin + this.Vector / 2d; }
		}

		public Rect2D Bounds
		{
			get { return Rect2D.Unite(Rect2D.Unite(Rect2D.Empty, this.Start), this.End); }
		}

		public Rect2D RoughBounds
		{
			get { return this.Bounds; }
		}

		#endregion

		#region 判定

		/// <summary>
		/// 指定された点から線分までの最短距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			double square = this.Vector.SquareLength;
			if (square == 0d)
			{
				return point.GetDistance(this.Origin);
			}

			double t = Vector2.DotProduct(point - this.Origin, this.Vector) / square;
			t = Math.Max(0d, Math.Min(1d, t));
			return point.GetDistance(this.Origin + this.Vector * t);
		}

		/// <summary>
		/// 指定された線分と交わる (端点や重なりを含む) かどうかを判定します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			var d = line.Origin - this.Origin;
			double cross = Cross(this.Vector, line.Vector);
			if (RealType.IsTiny(cross))
			{
				// Parallel: they meet only when collinear and their ranges overlap.
				if (!RealType.IsTiny(Cross(d, this.Vector)) || !RealType.IsTiny(Cross(d, line.Vector)))
				{
					return false;
				}

				if (this.Vector.IsTiny && line.Vector.IsTiny)
				{
					return d.IsTiny;
				}

				var axis = this.Vector.SquareLength >= line.Vector.SquareLength ? this : line;
				double square = axis.Vector.SquareLength;
				double t0 = Vector2.DotProduct(this.Start - axis.Origin, axis.Vector) / square;
				double t1 = Vector2.DotProduct(this.End - axis.Origin, axis.Vector) / square;
				double u0 = Vector2.DotProduct(line.Start - axis.Origin, axis.Vector) / square;
				double u1 = Vector2.DotProduct(line.End - axis.Origin, axis.Vector) / square;
				return Math.Max(Math.Min(t0, t1), Math.Min(u0, u1)) <= Math.Min(Math.Max(t0, t1), Math.Max(u0, u1)) + RealType.TinyValue;
			}

			double s = Cross(d, line.Vector) / cross;
			double u = Cross(d, this.Vector) / cross;
			double tolerance = RealType.TinyValue;
			return s >= -tolerance && s <= 1d + tolerance && u >= -tolerance && u <= 1d + tolerance;
		}

		/// <summary>
		/// 指定された線分を延長した直線と、この線分を延長した直線との交点を取得します。平行な場合はnullです。
		/// </summary>
		public Vector2? Intersect(Line2D line)
		{
			double cross = Cross(this.Vector, line.Vector);
			if (RealType.IsTiny(cross))
			{
				return null;
			}

			double s = Cross(line.Origin - this.Origin, line.Vector) / cross;
			return this.Origin + this.Vector * s;
		}

		/// <summary>
		/// この線分を延長した直線と楕円弧との交点を取得します。
		/// </summary>
		public Vector2[] Intersect(EllipticalArc2D ellipticalArc)
		{
			return ellipticalArc.GetIntersections(this.Origin, this.Vector, false);
		}

		internal static double Cross(Vector2 vector0, Vector2 vector1)
		{
			return vector0.X * vector1.Y - vector0.Y * vector1.X;
		}

		/// <summary>
		/// 両端点が指定された矩形に含まれるかどうかを判定します。
		/// </summary>
		public bool IsContainedBy(Rect2D rect)
		{
			return rect.Contains(this.Start) && rect.Contains(this.End);
		}

		/// <summary>
		/// 両端点が指定された回転した矩形に含まれるかどうかを判定します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			return rotatedRect.Contains(this.Start) && rotatedRect.Contains(this.End);
		}

		#endregion

		#region 変換

		/// <summary>
		/// 行列で変換します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			this.Origin.TransformPoint(matrix);
			this.Vector.TransformVector(matrix);
		}

		public static Line2D Transform(Line2D line, Matrix2D matrix)
		{
			line.Transform(matrix);
			return line;
		}

		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 線分を矩形で切り取ります。
		/// </summary>
		/// <returns>矩形の内側 (境界を含む) に残る線分を高々ひとつ持つ結果。</returns>
		public static ClipResult<Line2D> Clip(Line2D line, Rect2D rect)
		{
			var result = new ClipResult<Line2D>();
			if (rect.IsEmpty)
			{
				return result;
			}

			// t runs from 0 at the start to 1 at the end.
			double t0 = 0d, t1 = 1d;
			if (!ClipParameters(line.Origin, line.Vector, rect, ref t0, ref t1))
			{
				return result;
			}

			result.StartRemains = t0 == 0d;
			result.EndRemains = t1 == 1d;
			result.AllRemains = result.StartRemains && result.EndRemains;
			result.Remains.Add(result.AllRemains ? line : new Line2D(line.Origin + line.Vector * t0, line.Vector * (t1 - t0)));
			return result;
		}

		/// <summary>
		/// Liang-Barsky: narrows the parameter range [t0, t1] of origin + t * vector to the part
		/// inside the rectangle, and returns false when no part is left.
		/// </summary>
		internal static bool ClipParameters(Vector2 origin, Vector2 vector, Rect2D rect, ref double t0, ref double t1)
		{
			double[] p = { -vector.X, vector.X, -vector.Y, vector.Y };
			double[] q = { origin.X - rect.Left, rect.Right - origin.X, origin.Y - rect.Bottom, rect.Top - origin.Y };
			for (int i = 0; i < 4; i++)
			{
				if (p[i] == 0d)
				{
					if (q[i] < 0d)
					{
						return false;
					}

					continue;
				}

				double t = q[i] / p[i];
				if (p[i] < 0d)
				{
					t0 = Math.Max(t0, t);
				}
				else
				{
					t1 = Math.Min(t1, t);
				}
			}

			return !(t0 > t1);
		}

		/// <summary>
		/// この線分から <see cref="Windows.Media.Geometry"/> を作成します。
		/// </summary>
		public Windows.Media.Geometry GetWindowsGeometry()
		{
			return new Windows.Media.LineGeometry(this.Start, this.End);
		}

		#endregion

		#region 文字列表現

		/// <summary>
		/// "始点X,始点Y,ベクトルX,ベクトルY" の形式の文字列を<see cref="Line2D"/>に変換を試みます。
		/// 失敗した場合は既定値が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Line2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 4, out numbers))
			{
				value = default(Line2D);
				return false;
			}

			value = new Line2D(numbers[0], numbers[1], numbers[2], numbers[3]);
			return true;
		}

		public static bool TryParse(string source, out Line2D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.X, this.Origin.Y, this.Vector.X, this.Vector.Y });
		}

		#endregion
	}
}
