namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 円の一部を角度範囲で切り取った 2 次元の円弧です。
	/// </summary>
	/// <remarks>
	/// <see cref="Trim"/> の角度は中心から見た X 軸からの角度です。幅が負の円弧は角度の減る向きに進みます。
	/// </remarks>
	public struct Arc2D : IFormattable
	{
		/// <summary>
		/// 円の中心です。
		/// </summary>
		public Vector2 Center;

		/// <summary>
		/// 円の半径です。
		/// </summary>
		public double Radius;

		/// <summary>
		/// 円弧の角度範囲です。
		/// </summary>
		public AngleRange Trim;

		/// <summary>
		/// 中心、半径、角度範囲を指定して初期化します。
		/// </summary>
		public Arc2D(Vector2 center, double radius, AngleRange trim)
		{
			this.Center = center;
			this.Radius = radius;
			this.Trim = trim;
		}

		/// <summary>
		/// 中心、半径、開始角度と幅を指定して初期化します。
		/// </summary>
		public Arc2D(Vector2 center, double radius, double trimOrigin, double trimSize)
			: this(center, radius, new AngleRange(trimOrigin, trimSize))
		{
		}

		/// <summary>
		/// 円と開始角度、幅を指定して初期化します。
		/// </summary>
		public Arc2D(Circle2D circle, double trimOrigin, double trimSize)
			: this(circle.Center, circle.Radius, new AngleRange(trimOrigin, trimSize))
		{
		}

		/// <summary>
		/// 円弧の元になる円を取得します。
		/// </summary>
		public Circle2D GetCircle()
		{
			return new Circle2D(this.Center, this.Radius);
		}

		/// <summary>
		/// 円弧の始点を取得します。
		/// </summary>
		public Vector2 Start
		{
			get { return this.GetPoint(this.Trim.Start); }
		}

		/// <summary>
		/// 円弧の終点を取得します。
		/// </summary>
		public Vector2 End
		{
			get { return this.GetPoint(this.Trim.End); }
		}

		internal Vector2 GetPoint(double angle)
		{
			return new Vector2(
				this.Center.X + this.Radius * System.Math.Cos(angle),
				this.Center.Y + this.Radius * System.Math.Sin(angle));
		}

		/// <summary>
		/// The same arc as an elliptical arc with equal radii and no tilt.
		/// </summary>
		internal EllipticalArc2D ToEllipticalArc()
		{
			return new EllipticalArc2D(this.Center, new Vector2(this.Radius, this.Radius), 0d, this.Trim);
		}

		/// <summary>
		/// 中心から指定した点への方向 (0 以上 2Pi 未満のラジアン) を取得します。
		/// </summary>
		public double GetDirection(Vector2 point)
		{
			return AngleType.Regulate(System.Math.Atan2(point.Y - this.Center.Y, point.X - this.Center.X));
		}

		/// <summary>
		/// 円弧の始点、終点、および角度範囲の中央の点を取得します。
		/// </summary>
		public void GetStartEndPass(out Vector2 start, out Vector2 end, out Vector2 pass)
		{
			start = this.Start;
			end = this.End;
			pass = this.GetPoint(this.Trim.Center);
		}

		/// <summary>
		/// 始点、終点、および途中で通る点から円弧を作成します。
		/// </summary>
		/// <returns>3 点が一直線に並ぶ (円が決まらない) ときは null。</returns>
		public static Arc2D? FromStartEndPass(Vector2 start, Vector2 end, Vector2 pass)
		{
			var b = end - start;
			var c = pass - start;
			var d = 2d * (b.X * c.Y - b.Y * c.X);
			var scale = (b.X * b.X + b.Y * b.Y) * (c.X * c.X + c.Y * c.Y);
			if (d == 0d || d * d <= scale * 1e-24)
			{
				return null;
			}

			// The circumcentre relative to the start point.
			var bb = b.X * b.X + b.Y * b.Y;
			var cc = c.X * c.X + c.Y * c.Y;
			var center = new Vector2(
				start.X + (c.Y * bb - b.Y * cc) / d,
				start.Y + (b.X * cc - c.X * bb) / d);
			var arc = new Arc2D(center, (start - center).Length, AngleRange.Empty);
			var origin = arc.GetDirection(start);
			var toEnd = AngleType.Regulate(arc.GetDirection(end) - origin);
			var toPass = AngleType.Regulate(arc.GetDirection(pass) - origin);
			arc.Trim = new AngleRange(origin, toPass <= toEnd ? toEnd : toEnd - AngleType.Pi * 2d);
			return arc;
		}

		#region 範囲

		/// <summary>
		/// 円弧を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get
			{
				var result = CurveUtility2D.GetBounds(this.Start, this.End);
				for (int i = 0; i < 4; i++)
				{
					var angle = AngleType.Pi / 2d * i;
					if (this.Trim.Contains(angle))
					{
						result = Rect2D.Unite(result, this.GetPoint(angle));
					}
				}

				return result;
			}
		}

		/// <summary>
		/// 円弧を包む矩形を取得します。円弧では <see cref="Bounds"/> と同じです。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return this.Bounds; }
		}

		/// <summary>
		/// 指定した行列で変形した後の円弧を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			if (matrix.IsIdentity)
			{
				return this.Bounds;
			}

			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の円弧を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		#endregion
		#region 判定

		/// <summary>
		/// 指定した点から円弧までの距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			if (this.Trim.Contains(this.GetDirection(point)))
			{
				return System.Math.Abs((point - this.Center).Length - System.Math.Abs(this.Radius));
			}

			return System.Math.Min((point - this.Start).Length, (point - this.End).Length);
		}

		/// <summary>
		/// 指定した線分が円弧と交わるかどうかを取得します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			return this.ToEllipticalArc().IntersectsWith(line);
		}

		/// <summary>
		/// 円弧が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var arc = this;
			return CurveUtility2D.IsContainedBy(arc.GetTransformedBounds, rotatedRect);
		}

		/// <summary>
		/// 円弧のうち、指定した矩形の内側にある部分の角度範囲を求めます。
		/// </summary>
		/// <returns>
		/// 残る部分の角度範囲を円弧の進む順に並べた結果。範囲の向きは元の円弧と同じです。
		/// </returns>
		public static ClipResult<AngleRange> Clip(Arc2D arc, Rect2D rect)
		{
			var result = new ClipResult<AngleRange>();
			if (rect.IsEmpty)
			{
				return result;
			}

			var left = System.Math.Min(rect.Origin.X, rect.Origin.X + rect.Size.X);
			var right = System.Math.Max(rect.Origin.X, rect.Origin.X + rect.Size.X);
			var bottom = System.Math.Min(rect.Origin.Y, rect.Origin.Y + rect.Size.Y);
			var top = System.Math.Max(rect.Origin.Y, rect.Origin.Y + rect.Size.Y);
			var sign = arc.Trim.Size >= 0d ? 1d : -1d;
			var sweep = System.Math.Min(System.Math.Abs(arc.Trim.Size), AngleType.Pi * 2d);
			var radius = System.Math.Abs(arc.Radius);

			// The sweep offsets where the circle crosses one of the four lines of the rectangle
			// split the arc into pieces that lie wholly inside or wholly outside.
			var cuts = new List<double> { 0d, sweep };
			Action<double, bool> addCrossings = (offset, vertical) =>
			{
				if (System.Math.Abs(offset) > radius)
				{
					return;
				}

				var across = System.Math.Sqrt(radius * radius - offset * offset);
				foreach (var side in new[] { across, -across })
				{
					var angle = vertical ? System.Math.Atan2(side, offset) : System.Math.Atan2(offset, side);
					var u = AngleType.Regulate(sign * (angle - arc.Trim.Origin));
					if (u > 0d && u < sweep)
					{
						cuts.Add(u);
					}
				}
			};
			addCrossings(left - arc.Center.X, true);
			addCrossings(right - arc.Center.X, true);
			addCrossings(bottom - arc.Center.Y, false);
			addCrossings(top - arc.Center.Y, false);
			cuts.Sort();

			var tolerance = 1e-9 * System.Math.Max(radius, 1d);
			Func<double, bool> inside = u =>
			{
				var point = arc.GetPoint(arc.Trim.Origin + sign * u);
				return point.X >= left - tolerance && point.X <= right + tolerance
					&& point.Y >= bottom - tolerance && point.Y <= top + tolerance;
			};

			if (sweep == 0d)
			{
				if (inside(0d))
				{
					result.Remains.Add(arc.Trim);
					result.StartRemains = result.EndRemains = result.AllRemains = true;
				}

				return result;
			}

			double? pieceStart = null;
			for (int i = 0; i + 1 < cuts.Count; i++)
			{
				if (cuts[i + 1] - cuts[i] <= 0d)
				{
					continue;
				}

				if (inside((cuts[i] + cuts[i + 1]) / 2d))
				{
					if (pieceStart == null)
					{
						pieceStart = cuts[i];
					}
				}
				else if (pieceStart != null)
				{
					result.Remains.Add(new AngleRange(arc.Trim.Origin + sign * pieceStart.Value, sign * (cuts[i] - pieceStart.Value)));
					pieceStart = null;
				}
			}

			if (pieceStart != null)
			{
				result.Remains.Add(new AngleRange(arc.Trim.Origin + sign * pieceStart.Value, sign * (sweep - pieceStart.Value)));
				result.EndRemains = true;
			}

			result.StartRemains = result.Remains.Count != 0 && result.Remains[0].Origin == arc.Trim.Origin;
			result.AllRemains = result.StartRemains && result.EndRemains && result.Remains.Count == 1;
			if (result.AllRemains)
			{
				result.Remains[0] = arc.Trim;
			}

			return result;
		}

		#endregion
		#region 近似

		/// <summary>
		/// 指定した許容誤差で円弧を折れ線に近似するときの分割数を取得します。
		/// </summary>
		/// <param name="difference">円弧と近似した辺との最大の隔たり。</param>
		public int GetPseudoDivisionCount(double difference)
		{
			return GetPseudoDivisionCount(this.Radius, this.Trim.Size, difference, 1);
		}

		/// <summary>
		/// The count of chords over a sweep of a circle so that no chord leaves the circle by more
		/// than the difference: a chord over the angle a leaves it by r (1 - cos(a / 2)). A chord
		/// spans a quarter turn at most, and a difference that is not positive is taken as a
		/// millionth of the radius.
		/// </summary>
		internal static int GetPseudoDivisionCount(double radius, double sweep, double difference, int minimum)
		{
			radius = System.Math.Abs(radius);
			sweep = System.Math.Abs(sweep);
			if (radius == 0d || sweep == 0d || double.IsNaN(radius) || double.IsNaN(sweep))
			{
				return minimum;
			}

			if (!(difference > 0d))
			{
				difference = radius * 1e-6;
			}

			var step = System.Math.Min(2d * System.Math.Acos(System.Math.Max(1d - difference / radius, 0d)), AngleType.Pi / 2d);
			var count = System.Math.Ceiling(sweep / step);
			return (int)System.Math.Max(minimum, System.Math.Min(count, int.MaxValue));
		}

		/// <summary>
		/// 角度を等分した点で円弧を近似した折れ線を取得します。
		/// </summary>
		/// <param name="divisionCount">辺の数。</param>
		public Polyline2D GetPseudoPolyline(int divisionCount)
		{
			return this.ToEllipticalArc().GetPseudoPolyline(divisionCount);
		}

		/// <summary>
		/// 円弧を表す WPF のジオメトリを作成します。
		/// </summary>
		public System.Windows.Media.Geometry GetWindowsGeometry()
		{
			return this.ToEllipticalArc().GetWindowsGeometry();
		}

		#endregion
		#region 変形

		/// <summary>
		/// 行列を回転・反転と等倍の拡大縮小とみなして円弧を変形します。
		/// </summary>
		/// <remarks>
		/// 半径には行列式の絶対値の平方根を掛けます。反転を含む行列では角度範囲の向きが逆になります。
		/// </remarks>
		public void TransformOrthogonally(Matrix2D matrix)
		{
			var start = new Vector2(System.Math.Cos(this.Trim.Origin), System.Math.Sin(this.Trim.Origin));
			start.TransformVector(matrix);
			var determinant = matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21;
			this.Center.TransformPoint(matrix);
			this.Radius *= System.Math.Sqrt(System.Math.Abs(determinant));
			this.Trim = new AngleRange(System.Math.Atan2(start.Y, start.X), determinant < 0d ? -this.Trim.Size : this.Trim.Size);
		}

		/// <summary>
		/// 円弧を指定した行列で変形した楕円弧を取得します。
		/// </summary>
		public static EllipticalArc2D Transform(Arc2D arc, Matrix2D matrix)
		{
			return EllipticalArc2D.Transform(arc.ToEllipticalArc(), matrix);
		}

		/// <summary>
		/// 円弧を指定した行列で変形し、円弧のままでいられるなら円弧を、そうでなければ楕円弧を返します。
		/// </summary>
		/// <returns>円弧になったときは 0 (<paramref name="arcResult"/> が有効)、楕円弧になったときは 1 (<paramref name="ellipticalArcResult"/> が有効)。</returns>
		public static int TransformSuitably(Arc2D arc, Matrix2D matrix, out Arc2D arcResult, out EllipticalArc2D ellipticalArcResult)
		{
			arcResult = arc;
			if (Circle2D.IsSimilarity(matrix))
			{
				arcResult.TransformOrthogonally(matrix);
				ellipticalArcResult = default(EllipticalArc2D);
				return 0;
			}

			ellipticalArcResult = Transform(arc, matrix);
			return 1;
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「中心X 中心Y 半径 開始角度 幅」(角度は度) の形式の文字列を円弧に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Arc2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 5, out numbers))
			{
				value = default(Arc2D);
				return false;
			}

			value = new Arc2D(new Vector2(numbers[0], numbers[1]), numbers[2], numbers[3].ToRadian(), numbers[4].ToRadian());
			return true;
		}

		/// <summary>
		/// 「中心X 中心Y 半径 開始角度 幅」(角度は度) の形式の文字列を円弧に変換します。
		/// </summary>
		public static bool TryParse(string source, out Arc2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 円弧を「中心X 中心Y 半径 開始角度 幅」(角度は度) の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 円弧を「中心X 中心Y 半径 開始角度 幅」(角度は度) の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[]
			{
				this.Center.X, this.Center.Y, this.Radius, this.Trim.Origin.ToDegree(), this.Trim.Size.ToDegree(),
			});
		}

		#endregion
	}
}
