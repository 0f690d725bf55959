namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Analysis;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 楕円の一部を角度範囲で切り取った 2 次元の楕円弧です。
	/// </summary>
	/// <remarks>
	/// <see cref="Trim"/> の角度は <see cref="Ellipse2D"/> のパラメータ t です。
	/// 幅が負の楕円弧は t の減る向きに進みます。
	/// </remarks>
	public struct EllipticalArc2D : IFormattable
	{
		/// <summary>
		/// 楕円の中心です。
		/// </summary>
		public Vector2 Center;

		/// <summary>
		/// 楕円の軸方向の半径です。
		/// </summary>
		public Vector2 Radius;

		/// <summary>
		/// 楕円の X 軸の傾き (ラジアン) です。
		/// </summary>
		public double Angle;

		/// <summary>
		/// 楕円弧の角度範囲です。
		/// </summary>
		public AngleRange Trim;

		/// <summary>
		/// 中心、半径、傾き、角度範囲を指定して初期化します。
		/// </summary>
		public EllipticalArc2D(Vector2 center, Vector2 radius, double angle, AngleRange trim)
		{
			this.Center = center;
			this.Radius = radius;
			this.Angle = angle;
			this.Trim = trim;
		}

		/// <summary>
		/// 中心、半径、傾き、開始角度と幅を指定して初期化します。
		/// </summary>
		public EllipticalArc2D(Vector2 center, Vector2 radius, double angle, double trimOrigin, double trimSize)
			: this(center, radius, angle, new AngleRange(trimOrigin, trimSize))
		{
		}

		/// <summary>
		/// 楕円と角度範囲を指定して初期化します。
		/// </summary>
		public EllipticalArc2D(Ellipse2D ellipse, AngleRange trim)
			: this(ellipse.Center, ellipse.Radius, ellipse.Angle, trim)
		{
		}

		/// <summary>
		/// 楕円と開始角度、幅を指定して初期化します。
		/// </summary>
		public EllipticalArc2D(Ellipse2D ellipse, double trimOrigin, double trimSize)
			: this(ellipse.Center, ellipse.Radius, ellipse.Angle, new AngleRange(trimOrigin, trimSize))
		{
		}

		/// <summary>
		/// 楕円弧の元になる楕円を取得します。
		/// </summary>
		public Ellipse2D GetEllipse()
		{
			return new Ellipse2D(this.Center, this.Radius, this.Angle);
		}

		/// <summary>
		/// 楕円弧の始点を取得します。
		/// </summary>
		public Vector2 Start
		{
			get { return this.GetPoint(this.Trim.Start); }
		}

		/// <summary>
		/// 楕円弧の終点を取得します。
		/// </summary>
		public Vector2 End
		{
			get { return this.GetPoint(this.Trim.End); }
		}

		/// <summary>
		/// 楕円のパラメータ <paramref name="angle"/> の点を取得します。
		/// </summary>
		public Vector2 GetPoint(double angle)
		{
			return this.GetEllipse().GetPoint(angle);
		}

		/// <summary>
		/// パラメータ <paramref name="angle"/> の点での、パラメータが増える向きの接ベクトルを取得します。
		/// </summary>
		public Vector2 GetTangentVector(double angle)
		{
			var ellipse = this.GetEllipse();
			return ellipse.RadiusYVector * System.Math.Cos(angle) - ellipse.RadiusXVector * System.Math.Sin(angle);
		}

		/// <summary>
		/// パラメータ <paramref name="angle"/> の点での、パラメータが増える向きの接線の方向 (ラジアン) を取得します。
		/// </summary>
		public double GetTangentDirection(double angle)
		{
			var tangent = this.GetTangentVector(angle);
			return System.Math.Atan2(tangent.Y, tangent.X);
		}

		/// <summary>
		/// 中心から指定した点に向かう半直線が楕円と交わる点のパラメータを 0 以上 2Pi 未満で取得します。
		/// </summary>
		public double GetDirection(Vector2 point)
		{
			var local = this.GetEllipse().ToUnitCircle(point);
			return AngleType.Regulate(System.Math.Atan2(local.Y, local.X));
		}

		/// <summary>
		/// 楕円弧の長さを取得します。
		/// </summary>
		public double Length
		{
			get
			{
				var arc = this;
				var pieces = System.Math.Max(1, (int)System.Math.Ceiling(System.Math.Abs(this.Trim.Size) / (AngleType.Pi / 8d)));
				var step = this.Trim.Size / pieces;
				var length = 0d;
				for (int i = 0; i < pieces; i++)
				{
					var t0 = this.Trim.Start + step * i;
					length += System.Math.Abs(NumericalDifferential.GetCurveLength(arc.GetTangentVector, t0, t0 + step));
				}

				return length;
			}
		}

		/// <summary>
		/// 楕円弧の始点、終点、および角度範囲の中央の点を取得します。
		/// </summary>
		public void GetStartEndPass(out Vector2 start, out Vector2 end, out Vector2 pass)
		{
			start = this.Start;
			end = this.End;
			pass = this.GetPoint(this.Trim.Center);
		}

		/// <summary>
		/// 楕円の 2 つの焦点を取得します。焦点は長い方の軸の上にあります。
		/// </summary>
		public void GetFocuses(out Vector2 focus0, out Vector2 focus1)
		{
			var ellipse = this.GetEllipse();
			var a = System.Math.Abs(this.Radius.X);
			var b = System.Math.Abs(this.Radius.Y);
			var axis = a >= b ? ellipse.RadiusXVector : ellipse.RadiusYVector;
			var major = System.Math.Max(a, b);
			var offset = major == 0d ? Vector2.Zero : axis * (System.Math.Sqrt(System.Math.Abs(a * a - b * b)) / major);
			focus0 = this.Center - offset;
			focus1 = this.Center + offset;
		}

		/// <summary>
		/// 2 つの焦点と始点で決まる楕円の上の、始点から終点の方向までの楕円弧を作成します。
		/// </summary>
		/// <param name="negative">true なら角度の減る向き、false なら増える向きに進みます。</param>
		public static EllipticalArc2D FromFocusesStartEnd(Vector2 focus0, Vector2 focus1, Vector2 start, Vector2 end, bool negative)
		{
			var axis = focus1 - focus0;
			var c = axis.Length / 2d;
			var a = ((start - focus0).Length + (start - focus1).Length) / 2d;
			var b = System.Math.Sqrt(System.Math.Max(a * a - c * c, 0d));
			var angle = c == 0d ? 0d : System.Math.Atan2(axis.Y, axis.X);
			var result = new EllipticalArc2D((focus0 + focus1) / 2d, new Vector2(a, b), angle, AngleRange.Empty);
			var origin = result.GetDirection(start);
			var size = AngleType.Regulate(result.GetDirection(end) - origin);
			result.Trim = new AngleRange(origin, negative ? size - AngleType.Pi * 2d : size);
			return result;
		}

		#region 範囲

		/// <summary>
		/// 楕円弧を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get
			{
				var ellipse = this.GetEllipse();
				var x = ellipse.RadiusXVector;
				var y = ellipse.RadiusYVector;
				var result = CurveUtility2D.GetBounds(this.Start, this.End);

				// The x extremes lie where dx/dt = 0 and the y extremes where dy/dt = 0, half a
				// turn apart; those within the trim widen the bounds.
				var tx = System.Math.Atan2(y.X, x.X);
				var ty = System.Math.Atan2(y.Y, x.Y);
				foreach (var t in new[] { tx, tx + AngleType.Pi, ty, ty + AngleType.Pi })
				{
					if (this.Trim.Contains(t))
					{
						result = Rect2D.Unite(result, ellipse.GetPoint(t));
					}
				}

				return result;
			}
		}

		/// <summary>
		/// 楕円弧を包む矩形を取得します。楕円弧では <see cref="Bounds"/> と同じです。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return this.Bounds; }
		}

		/// <summary>
		/// 指定した行列で変形した後の楕円弧を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の楕円弧を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		#endregion
		#region 判定

		/// <summary>
		/// 指定した点から楕円弧までの距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			var arc = this;
			var samples = System.Math.Max(16, (int)System.Math.Ceiling(System.Math.Abs(this.Trim.Size) / (AngleType.Pi * 2d) * 64d));
			return CurveUtility2D.GetDistance(arc.GetPoint, point, this.Trim.Start, this.Trim.End, samples);
		}

		/// <summary>
		/// 指定した線分が楕円弧と交わるかどうかを取得します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			return this.GetIntersections(line.Start, line.Vector, true).Length != 0;
		}

		/// <summary>
		/// The points where the line origin + s * vector meets the arc, for every s or, when
		/// bounded, for s in [0, 1]. In the frame where the ellipse is the unit circle the polar
		/// angle of a point is its parameter, so the crossings are tested against the trim there.
		/// </summary>
		internal Vector2[] GetIntersections(Vector2 origin, Vector2 vector, bool bounded)
		{
			if (this.Radius.X == 0d || this.Radius.Y == 0d)
			{
				return new Vector2[0];
			}

			var ellipse = this.GetEllipse();
			var start = ellipse.ToUnitCircle(origin);
			var direction = ellipse.ToUnitCircle(origin + vector) - start;
			var result = new List<Vector2>(2);
			foreach (var s in CurveUtility2D.IntersectUnitCircle(start, direction, bounded))
			{
				var point = start + direction * s;
				if (this.Trim.Contains(System.Math.Atan2(point.Y, point.X)))
				{
					result.Add(origin + vector * s);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// 楕円弧が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var arc = this;
			return CurveUtility2D.IsContainedBy(arc.GetTransformedBounds, rotatedRect);
		}

		#endregion
		#region 近似

		/// <summary>
		/// 指定した許容誤差で楕円弧を折れ線に近似するときの分割数を取得します。
		/// </summary>
		public int GetPseudoDivisionCount(double difference)
		{
			var radius = System.Math.Max(System.Math.Abs(this.Radius.X), System.Math.Abs(this.Radius.Y));
			return Arc2D.GetPseudoDivisionCount(radius, this.Trim.Size, difference, 1);
		}

		/// <summary>
		/// パラメータを等分した点で楕円弧を近似した折れ線を取得します。
		/// </summary>
		/// <param name="divisionCount">辺の数。</param>
		public Polyline2D GetPseudoPolyline(int divisionCount)
		{
			var count = System.Math.Max(divisionCount, 1);
			var points = new Vector2[count + 1];
			for (int i = 0; i <= count; i++)
			{
				points[i] = this.GetPoint(this.Trim.Start + this.Trim.Size * i / count);
			}

			return new Polyline2D(points);
		}

		/// <summary>
		/// 楕円弧を表す WPF のジオメトリを作成します。
		/// </summary>
		public System.Windows.Media.Geometry GetWindowsGeometry()
		{
			var result = new StreamGeometry();
			using (var context = result.Open())
			{
				context.BeginFigure(this.Start, false, false);
				this.AddTo(context);
			}

			return result;
		}

		/// <summary>
		/// Adds the arc from its start to its end to an open figure. A sweep of a full turn or more
		/// is split in two, since one arc segment cannot end where it starts.
		/// </summary>
		internal void AddTo(StreamGeometryContext context)
		{
			var size = new System.Windows.Size(System.Math.Abs(this.Radius.X), System.Math.Abs(this.Radius.Y));
			var rotation = this.Angle.ToDegree();
			var direction = this.Trim.Size >= 0d ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
			if (System.Math.Abs(this.Trim.Size) >= AngleType.Pi * 2d)
			{
				context.ArcTo(this.GetPoint(this.Trim.Center), size, rotation, false, direction, true, false);
				context.ArcTo(this.End, size, rotation, false, direction, true, false);
				return;
			}

			context.ArcTo(this.End, size, rotation, System.Math.Abs(this.Trim.Size) > AngleType.Pi, direction, true, false);
		}

		#endregion
		#region 変形

		/// <summary>
		/// 楕円弧を指定した行列で変形します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			var ellipse = this.GetEllipse();
			double shift;
			bool reverses;
			ellipse.Transform(matrix, out shift, out reverses);
			this.Center = ellipse.Center;
			this.Radius = ellipse.Radius;
			this.Angle = ellipse.Angle;
			this.Trim = reverses
				? new AngleRange(shift - this.Trim.Origin, -this.Trim.Size)
				: new AngleRange(this.Trim.Origin - shift, this.Trim.Size);
		}

		/// <summary>
		/// 楕円弧を指定した行列で変形したものを取得します。
		/// </summary>
		public static EllipticalArc2D Transform(EllipticalArc2D ellipticalArc, Matrix2D matrix)
		{
			ellipticalArc.Transform(matrix);
			return ellipticalArc;
		}

		/// <summary>
		/// 行列を回転・反転と等倍の拡大縮小とみなして楕円弧を変形します。
		/// </summary>
		/// <remarks>
		/// 半径には行列式の絶対値の平方根を掛けます。反転を含む行列では角度範囲の向きが逆になります。
		/// </remarks>
		public void TransformOrthogonally(Matrix2D matrix)
		{
			var ellipse = this.GetEllipse();
			ellipse.TransformOrthogonally(matrix);
			this.Center = ellipse.Center;
			this.Radius = ellipse.Radius;
			this.Angle = ellipse.Angle;
			if (matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21 < 0d)
			{
				this.Trim = new AngleRange(-this.Trim.Origin, -this.Trim.Size);
			}
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「中心X 中心Y 半径X 半径Y 傾き 開始角度 幅」(角度は度) の形式の文字列を楕円弧に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out EllipticalArc2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 7, out numbers))
			{
				value = default(EllipticalArc2D);
				return false;
			}

			value = new EllipticalArc2D(
				new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]),
				numbers[4].ToRadian(), numbers[5].ToRadian(), numbers[6].ToRadian());
			return true;
		}

		/// <summary>
		/// 「中心X 中心Y 半径X 半径Y 傾き 開始角度 幅」(角度は度) の形式の文字列を楕円弧に変換します。
		/// </summary>
		public static bool TryParse(string source, out EllipticalArc2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 楕円弧を「中心X 中心Y 半径X 半径Y 傾き 開始角度 幅」(角度は度) の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 楕円弧を「中心X 中心Y 半径X 半径Y 傾き 開始角度 幅」(角度は度) の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[]
			{
				this.Center.X, this.Center.Y, this.Radius.X, this.Radius.Y,
				this.Angle.ToDegree(), this.Trim.Origin.ToDegree(), this.Trim.Size.ToDegree(),
			});
		}

		#endregion
	}
}
