namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 線分、円弧、楕円弧、ベジェ曲線をつないだ 2 次元の折れ曲線です。
	/// </summary>
	/// <remarks>
	/// 点の並び方は <see cref="PolyCurvePointType2D"/> を参照してください。
	/// 閉じていない折れ曲線では、最後の頂点から始まる辺はありません。
	/// </remarks>
	public struct PolyCurve2D : IFormattable
	{
		/// <summary>
		/// 折れ曲線を構成する点の配列です。
		/// </summary>
		public PolyCurvePoint2D[] Points;

		/// <summary>
		/// 点の配列を指定して初期化します。配列は複製されません。
		/// </summary>
		public PolyCurve2D(params PolyCurvePoint2D[] points)
		{
			this.Points = points;
		}

		/// <summary>
		/// 辺 (<see cref="Line2D"/>、<see cref="Arc2D"/>、<see cref="EllipticalArc2D"/>、<see cref="Bezier2D"/>) を順に取得します。
		/// </summary>
		public IEnumerable<object> Edges
		{
			get { return GetEdges(this.Points, false); }
		}

		/// <summary>
		/// 折れ曲線の複製を取得します。点の配列も複製されます。
		/// </summary>
		public PolyCurve2D Clone()
		{
			return new PolyCurve2D(ClonePoints(this.Points));
		}

		#region 辺

		/// <summary>
		/// 辺を始める頂点の添字を順に取得します。
		/// </summary>
		/// <param name="points">点の配列。</param>
		/// <param name="isClosed">最後の頂点から最初の頂点へ戻る辺を含めるなら true。</param>
		public static IEnumerable<int> GetEdgeIndices(PolyCurvePoint2D[] points, bool isClosed)
		{
			if (points == null || points.Length < 2)
			{
				return Enumerable.Empty<int>();
			}

			var vertices = Enumerable.Range(0, points.Length)
				.Where(index => points[index].GeometryType != PolyCurvePointType2D.Control)
				.ToArray();

			// An open curve's last vertex has no vertex after it, so it starts no edge.
			return isClosed ? vertices : vertices.Take(vertices.Length - 1);
		}

		/// <summary>
		/// 指定した添字の頂点から始まる辺を取得します。
		/// </summary>
		/// <remarks>
		/// <para>辺の終わりは次の頂点で、配列の末尾を過ぎると先頭に戻って探します。</para>
		/// <para>辺の型は頂点の種類で決まります (線分は <see cref="Line2D"/>、円弧は <see cref="Arc2D"/>、
		/// 楕円弧は <see cref="EllipticalArc2D"/>、ベジェは <see cref="Bezier2D"/>)。制御点が足りないときは、
		/// 中心のない円弧は両端の中点を中心にし、共役点のない楕円弧は円弧の形にし、
		/// 制御点が 1 つのベジェは 2 次曲線、ないベジェは直線の形にします。</para>
		/// </remarks>
		public static object GetEdge(PolyCurvePoint2D[] points, int index)
		{
			var controls = new List<Vector2>();
			var next = index;
			for (int offset = 1; offset < points.Length; offset++)
			{
				var candidate = (index + offset) % points.Length;
				if (points[candidate].GeometryType != PolyCurvePointType2D.Control)
				{
					next = candidate;
					break;
				}

				controls.Add(points[candidate].Position);
			}

			var type = points[index].GeometryType;
			var start = points[index].Position;
			var end = points[next].Position;
			var center = controls.Count != 0 ? controls[0] : (start + end) / 2d;
			switch (type)
			{
				case PolyCurvePointType2D.PositiveArc:
				case PolyCurvePointType2D.NegativeArc:
					return GetArc(start, center, end, type == PolyCurvePointType2D.PositiveArc);

				case PolyCurvePointType2D.PositiveEllipticalArc:
				case PolyCurvePointType2D.NegativeEllipticalArc:
					var positive = type == PolyCurvePointType2D.PositiveEllipticalArc;
					var ellipticalArc = controls.Count >= 2 ? GetEllipticalArc(start, center, controls[1], end, positive) : null;
					return ellipticalArc ?? GetArc(start, center, end, positive).ToEllipticalArc();

				case PolyCurvePointType2D.Bezier:
					// One control makes a quadratic curve, raised to a cubic one; none, a straight one.
					var control0 = controls.Count >= 1 ? controls[0] : start + (end - start) / 2d;
					var control1 = controls.Count >= 2 ? controls[1] : control0;
					return controls.Count >= 2
						? Bezier2D.FromPoints(start, control0, control1, end)
						: Bezier2D.FromPoints(start, start + (control0 - start) * (2d / 3d), end + (control1 - end) * (2d / 3d), end);

				default:
					return Line2D.FromStartEnd(start, end);
			}
		}

		/// <summary>
		/// The arc about the centre from the start to the direction of the end. An end in the
		/// start's own direction closes a full turn.
		/// </summary>
		static Arc2D GetArc(Vector2 start, Vector2 center, Vector2 end, bool positive)
		{
			var arc = new Arc2D(center, (start - center).Length, AngleRange.Empty);
			var origin = arc.GetDirection(start);
			var sweep = AngleType.Regulate(arc.GetDirection(end) - origin);
			arc.Trim = new AngleRange(origin, GetSweep(sweep, positive));
			return arc;
		}

		/// <summary>
		/// The elliptical arc C + (S - C) cos t + (Q - C) sin t from t = 0 to the parameter of the
		/// end, or null when the two radii are parallel.
		/// </summary>
		static EllipticalArc2D? GetEllipticalArc(Vector2 start, Vector2 center, Vector2 conjugate, Vector2 end, bool positive)
		{
			var u = start - center;
			var v = conjugate - center;
			var determinant = u.X * v.Y - u.Y * v.X;
			if (determinant == 0d)
			{
				return null;
			}

			var w = end - center;
			var cos = (w.X * v.Y - w.Y * v.X) / determinant;
			var sin = (u.X * w.Y - u.Y * w.X) / determinant;
			var sweep = AngleType.Regulate(System.Math.Atan2(sin, cos));

			// The unit circle carried by the matrix whose rows are the two radii and the centre.
			var unit = new EllipticalArc2D(Vector2.Zero, new Vector2(1d, 1d), 0d, 0d, GetSweep(sweep, positive));
			unit.Transform(new Matrix2D(u.X, u.Y, v.X, v.Y, center.X, center.Y));
			return unit;
		}

		static double GetSweep(double sweep, bool positive)
		{
			if (sweep == 0d)
			{
				return positive ? AngleType.Pi * 2d : -AngleType.Pi * 2d;
			}

			return positive ? sweep : sweep - AngleType.Pi * 2d;
		}

		internal static IEnumerable<object> GetEdges(PolyCurvePoint2D[] points, bool isClosed)
		{
			return GetEdgeIndices(points, isClosed).Select(index => GetEdge(points, index));
		}

		/// <summary>
		/// 辺を順に取得します。続く 2 本以上の線分は <see cref="Polyline2D"/> に、
		/// 続く 2 本以上のベジェ曲線は <see cref="PolyBezier2D"/> にまとめます。
		/// </summary>
		public static IEnumerable<object> GetPolyEdges(PolyCurvePoint2D[] points, bool isClosed)
		{
			var result = new List<object>();
			var run = new List<object>();
			Action flush = () =>
			{
				if (run.Count == 1)
				{
					result.Add(run[0]);
				}
				else if (run.Count > 1 && run[0] is Line2D)
				{
					var linePoints = run.Cast<Line2D>().Select(line => line.Start).ToList();
					linePoints.Add(((Line2D)run[run.Count - 1]).End);
					result.Add(new Polyline2D(linePoints.ToArray()));
				}
				else if (run.Count > 1)
				{
					var bezierPoints = new List<Vector2> { ((Bezier2D)run[0]).Start };
					foreach (Bezier2D bezier in run)
					{
						bezierPoints.Add(bezier.Control0);
						bezierPoints.Add(bezier.Control1);
						bezierPoints.Add(bezier.End);
					}

					result.Add(new PolyBezier2D(bezierPoints.ToArray()));
				}

				run.Clear();
			};

			foreach (var edge in GetEdges(points, isClosed))
			{
				if (run.Count != 0 && run[0].GetType() != edge.GetType())
				{
					flush();
				}

				if (edge is Line2D || edge is Bezier2D)
				{
					run.Add(edge);
				}
				else
				{
					flush();
					result.Add(edge);
				}
			}

			flush();
			return result;
		}

		#endregion
		#region 範囲

		/// <summary>
		/// 折れ曲線を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get { return GetBounds(this.Points, false, false); }
		}

		/// <summary>
		/// 折れ曲線を包む大まかな矩形を取得します。ベジェ曲線は制御点も含めた矩形になります。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return GetBounds(this.Points, false, true); }
		}

		/// <summary>
		/// 指定した行列で変形した後の折れ曲線を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の折れ曲線を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		/// <summary>
		/// 折れ曲線が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var curve = this;
			return CurveUtility2D.IsContainedBy(curve.GetTransformedBounds, rotatedRect);
		}

		/// <summary>
		/// The union of the edges' bounds. Points that start no edge still count when there is no
		/// edge at all, so a single point has the bounds of that point.
		/// </summary>
		internal static Rect2D GetBounds(PolyCurvePoint2D[] points, bool isClosed, bool rough)
		{
			if (points == null || points.Length == 0)
			{
				return Rect2D.Empty;
			}

			var result = Rect2D.Empty;
			var hasEdge = false;
			foreach (var edge in GetEdges(points, isClosed))
			{
				hasEdge = true;
				Rect2D bounds;
				if (edge is Arc2D)
				{
					bounds = ((Arc2D)edge).Bounds;
				}
				else if (edge is EllipticalArc2D)
				{
					bounds = ((EllipticalArc2D)edge).Bounds;
				}
				else if (edge is Bezier2D)
				{
					bounds = rough ? ((Bezier2D)edge).RoughBounds : ((Bezier2D)edge).Bounds;
				}
				else
				{
					var line = (Line2D)edge;
					bounds = CurveUtility2D.GetBounds(line.Start, line.End);
				}

				result = Rect2D.Unite(result, bounds);
			}

			if (!hasEdge)
			{
				result = CurveUtility2D.GetBounds(points.Select(point => point.Position).ToArray());
			}

			return result;
		}

		#endregion
		#region 変形

		/// <summary>
		/// 折れ曲線を指定した行列で変形します。
		/// </summary>
		/// <remarks>
		/// 点は配列の中で動かします。円を円のまま写さない行列では、円弧の辺を楕円弧の辺に
		/// 変え (共役点の制御点を加えた新しい配列になります)、反転を含む行列では円弧の向きを逆にします。
		/// </remarks>
		public void Transform(Matrix2D matrix)
		{
			this.Points = TransformPoints(this.Points, matrix);
		}

		/// <summary>
		/// 折れ曲線の複製を指定した行列で変形したものを取得します。
		/// </summary>
		public static PolyCurve2D Transform(PolyCurve2D polyCurve, Matrix2D matrix)
		{
			var result = polyCurve.Clone();
			result.Transform(matrix);
			return result;
		}

		internal static PolyCurvePoint2D[] TransformPoints(PolyCurvePoint2D[] points, Matrix2D matrix)
		{
			if (points == null || points.Length == 0 || matrix.IsIdentity)
			{
				return points;
			}

			var isSimilarity = Circle2D.IsSimilarity(matrix);
			var mirrors = matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21 < 0d;
			var hasArc = points.Any(point =>
				point.GeometryType == PolyCurvePointType2D.PositiveArc || point.GeometryType == PolyCurvePointType2D.NegativeArc);
			if (hasArc && !isSimilarity)
			{
				points = ToEllipticalArcs(points);
			}
			else if (hasArc && mirrors)
			{
				// A mirror turns a counter-clockwise arc into a clockwise one.
				for (int i = 0; i < points.Length; i++)
				{
					var shape = points[i].GeometryType;
					if (shape == PolyCurvePointType2D.PositiveArc || shape == PolyCurvePointType2D.NegativeArc)
					{
						var flipped = shape == PolyCurvePointType2D.PositiveArc ? PolyCurvePointType2D.NegativeArc : PolyCurvePointType2D.PositiveArc;
						points[i].Type = (points[i].Type & ~PolyCurvePointType2D.GeometryMask) | flipped;
					}
				}
			}

			for (int i = 0; i < points.Length; i++)
			{
				points[i].Position.TransformPoint(matrix);
			}

			return points;
		}

		/// <summary>
		/// Rewrites each arc with a centre as an elliptical arc: the point a quarter turn from the
		/// start, counter-clockwise about the centre, is added as the conjugate control. The arc's
		/// sign becomes the elliptical arc's sign, since t then turns the same way.
		/// </summary>
		static PolyCurvePoint2D[] ToEllipticalArcs(PolyCurvePoint2D[] points)
		{
			var result = new List<PolyCurvePoint2D>(points.Length + 4);
			for (int i = 0; i < points.Length; i++)
			{
				var point = points[i];
				var shape = point.GeometryType;
				var centerIndex = i + 1;
				if ((shape != PolyCurvePointType2D.PositiveArc && shape != PolyCurvePointType2D.NegativeArc)
					|| centerIndex >= points.Length || points[centerIndex].GeometryType != PolyCurvePointType2D.Control)
				{
					result.Add(point);
					continue;
				}

				var center = points[centerIndex].Position;
				var radius = point.Position - center;
				point.Type = (point.Type & ~PolyCurvePointType2D.GeometryMask)
					| (shape == PolyCurvePointType2D.PositiveArc ? PolyCurvePointType2D.PositiveEllipticalArc : PolyCurvePointType2D.NegativeEllipticalArc);
				result.Add(point);
				result.Add(points[centerIndex]);
				result.Add(new PolyCurvePoint2D() { Position = center + new Vector2(-radius.Y, radius.X), Type = PolyCurvePointType2D.Control });
				i = centerIndex;
			}

			return result.ToArray();
		}

		internal static PolyCurvePoint2D[] ClonePoints(PolyCurvePoint2D[] points)
		{
			return points == null ? null : (PolyCurvePoint2D[])points.Clone();
		}

		#endregion
		#region 変換

		/// <summary>
		/// 折れ曲線を表す WPF のジオメトリを作成します。
		/// </summary>
		public System.Windows.Media.Geometry GetWindowsGeometry()
		{
			return GetWindowsGeometry(this.Points, false);
		}

		internal static System.Windows.Media.Geometry GetWindowsGeometry(PolyCurvePoint2D[] points, bool isClosed)
		{
			var result = new StreamGeometry();
			var edges = GetEdges(points, isClosed).ToArray();
			if (edges.Length == 0)
			{
				return result;
			}

			using (var context = result.Open())
			{
				var first = GetEdgeIndices(points, isClosed).First();
				context.BeginFigure(points[first].Position, isClosed, isClosed);
				foreach (var edge in edges)
				{
					if (edge is Arc2D)
					{
						((Arc2D)edge).ToEllipticalArc().AddTo(context);
					}
					else if (edge is EllipticalArc2D)
					{
						((EllipticalArc2D)edge).AddTo(context);
					}
					else if (edge is Bezier2D)
					{
						((Bezier2D)edge).AddTo(context);
					}
					else
					{
						context.LineTo(((Line2D)edge).End, true, false);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// 折れ曲線を、全て線分なら折れ線に、線分とベジェ曲線だけならポリベジェに置き換えます。
		/// </summary>
		/// <param name="polyline">全ての辺が線分のときの折れ線。そうでなければ既定値。</param>
		/// <param name="polyBezier">ベジェ曲線を含み線分とベジェ曲線だけのときのポリベジェ (線分は直線のベジェ曲線)。そうでなければ既定値。</param>
		/// <returns>置き換えられたときは 0、円弧か楕円弧を含むときは 1。</returns>
		public int Optimize(out Polyline2D polyline, out PolyBezier2D polyBezier)
		{
			Vector2[] linePoints, bezierPoints;
			var result = Optimize(this.Points, false, out linePoints, out bezierPoints);
			polyline = new Polyline2D(linePoints);
			polyBezier = new PolyBezier2D(bezierPoints);
			return result;
		}

		/// <summary>
		/// The vertices of an all-line curve, and the points of a poly-Bézier when Béziers appear,
		/// with each line as a straight Bézier whose controls lie at a third and two thirds. A
		/// closed curve's first point is not repeated at the end.
		/// </summary>
		internal static int Optimize(PolyCurvePoint2D[] points, bool isClosed, out Vector2[] linePoints, out Vector2[] bezierPoints)
		{
			linePoints = null;
			bezierPoints = null;
			var edges = GetEdges(points, isClosed).ToArray();
			if (edges.Any(edge => !(edge is Line2D) && !(edge is Bezier2D)))
			{
				return 1;
			}

			if (edges.Length == 0)
			{
				return 0;
			}

			if (edges.All(edge => edge is Line2D))
			{
				var vertices = edges.Select(edge => ((Line2D)edge).Start).ToList();
				if (!isClosed)
				{
					vertices.Add(((Line2D)edges[edges.Length - 1]).End);
				}

				linePoints = vertices.ToArray();
				return 0;
			}

			var beziers = edges.Select(edge => edge is Bezier2D
				? (Bezier2D)edge
				: Bezier2D.FromPoints(
					((Line2D)edge).Start,
					((Line2D)edge).Start + ((Line2D)edge).Vector / 3d,
					((Line2D)edge).End - ((Line2D)edge).Vector / 3d,
					((Line2D)edge).End)).ToArray();
			var result = new List<Vector2>();
			foreach (var bezier in beziers)
			{
				result.Add(bezier.Start);
				result.Add(bezier.Control0);
				result.Add(bezier.Control1);
			}

			if (!isClosed)
			{
				result.Add(beziers[beziers.Length - 1].End);
			}

			bezierPoints = result.ToArray();
			return 0;
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列を折れ曲線に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out PolyCurve2D value)
		{
			PolyCurvePoint2D[] points;
			var result = TryParsePoints(source, provider, out points);
			value = new PolyCurve2D(points);
			return result;
		}

		/// <summary>
		/// 「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列を折れ曲線に変換します。
		/// </summary>
		public static bool TryParse(string source, out PolyCurve2D value)
		{
			return TryParse(source, null, out value);
		}

		internal static bool TryParsePoints(string source, IFormatProvider provider, out PolyCurvePoint2D[] points)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, out numbers) || numbers == null || numbers.Length % 3 != 0)
			{
				points = null;
				return false;
			}

			points = new PolyCurvePoint2D[numbers.Length / 3];
			for (int i = 0; i < points.Length; i++)
			{
				points[i].Type = (PolyCurvePointType2D)(byte)numbers[i * 3];
				points[i].Position = new Vector2(numbers[i * 3 + 1], numbers[i * 3 + 2]);
			}

			return true;
		}

		/// <summary>
		/// 折れ曲線を「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 折れ曲線を「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return ToString(this.Points, format, provider);
		}

		internal static string ToString(PolyCurvePoint2D[] points, string format, IFormatProvider provider)
		{
			if (points == null || points.Length == 0)
			{
				return string.Empty;
			}

			return DoubleCollectionType.ToString(format, provider, points
				.SelectMany(point => new[] { (double)(byte)point.Type, point.Position.X, point.Position.Y })
				.ToArray());
		}

		#endregion
	}
}
