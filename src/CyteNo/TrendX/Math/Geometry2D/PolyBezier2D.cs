namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 3 次ベジェ曲線をつないだ 2 次元の曲線です。
	/// </summary>
	/// <remarks>
	/// 点は「始点、制御点、制御点、終点 (次の曲線の始点)、制御点、制御点、終点 ...」と並び、
	/// n 本の曲線では 3n + 1 個になります。
	/// </remarks>
	public struct PolyBezier2D : IFormattable
	{
		/// <summary>
		/// 曲線の点の配列です。
		/// </summary>
		public Vector2[] Points;

		/// <summary>
		/// 点の配列を指定して初期化します。配列は複製されません。
		/// </summary>
		public PolyBezier2D(params Vector2[] points)
		{
			this.Points = points;
		}

		/// <summary>
		/// 曲線を 1 本ずつ取得します。
		/// </summary>
		public IEnumerable<Bezier2D> Edges
		{
			get { return GetEdges(this.Points, false); }
		}

		/// <summary>
		/// 点の配列から 3 次ベジェ曲線を 1 本ずつ取得します。
		/// </summary>
		/// <param name="points">点の配列。</param>
		/// <param name="isClosed">
		/// true なら点は 3n 個で、最後の曲線は最初の点に戻ります (<see cref="PolyBezierArea2D"/> の並び)。
		/// </param>
		public static IEnumerable<Bezier2D> GetEdges(Vector2[] points, bool isClosed)
		{
			if (points == null)
			{
				return Enumerable.Empty<Bezier2D>();
			}

			var count = isClosed ? points.Length / 3 : (points.Length - 1) / 3;
			return Enumerable.Range(0, System.Math.Max(count, 0)).Select(i => Bezier2D.FromPoints(
				points[i * 3], points[i * 3 + 1], points[i * 3 + 2], points[(i * 3 + 3) % points.Length]));
		}

		/// <summary>
		/// 曲線の複製を取得します。点の配列も複製されます。
		/// </summary>
		public PolyBezier2D Clone()
		{
			return new PolyBezier2D(this.Points == null ? null : (Vector2[])this.Points.Clone());
		}

		#region 範囲

		/// <summary>
		/// 曲線を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get { return GetBounds(this.Points, false); }
		}

		/// <summary>
		/// 曲線を包む大まかな矩形 (全ての点を包む矩形) を取得します。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return CurveUtility2D.GetBounds(this.Points); }
		}

		/// <summary>
		/// 指定した行列で変形した後の曲線を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の曲線を包む大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).RoughBounds;
		}

		/// <summary>
		/// 曲線が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var curve = this;
			return CurveUtility2D.IsContainedBy(curve.GetTransformedBounds, rotatedRect);
		}

		/// <summary>
		/// The union of the curves' bounds, or the points' bounds when there are too few points
		/// for one curve.
		/// </summary>
		internal static Rect2D GetBounds(Vector2[] points, bool isClosed)
		{
			var result = Rect2D.Empty;
			var hasEdge = false;
			foreach (var edge in GetEdges(points, isClosed))
			{
				result = Rect2D.Unite(result, edge.Bounds);
				hasEdge = true;
			}

			return hasEdge ? result : CurveUtility2D.GetBounds(points);
		}

		#endregion
		#region 変形と変換

		/// <summary>
		/// 曲線の全ての点を指定した行列で変形します。点は配列の中で動かします。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			new Polyline2D(this.Points).Transform(matrix);
		}

		/// <summary>
		/// 曲線の複製を指定した行列で変形したものを取得します。
		/// </summary>
		public static PolyBezier2D Transform(PolyBezier2D polyBezier, Matrix2D matrix)
		{
			var result = polyBezier.Clone();
			result.Transform(matrix);
			return result;
		}

		/// <summary>
		/// 曲線を表す WPF のジオメトリを作成します。
		/// </summary>
		public System.Windows.Media.Geometry GetWindowsGeometry()
		{
			return GetWindowsGeometry(this.Points, false);
		}

		internal static System.Windows.Media.Geometry GetWindowsGeometry(Vector2[] points, bool isClosed)
		{
			var result = new StreamGeometry();
			var edges = GetEdges(points, isClosed).ToArray();
			if (edges.Length == 0)
			{
				return result;
			}

			using (var context = result.Open())
			{
				context.BeginFigure(points[0], isClosed, isClosed);
				foreach (var edge in edges)
				{
					edge.AddTo(context);
				}
			}

			return result;
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「X Y X Y ...」の形式の文字列を曲線に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out PolyBezier2D value)
		{
			Vector2[] points;
			var result = TryParsePoints(source, provider, out points);
			value = new PolyBezier2D(points);
			return result;
		}

		/// <summary>
		/// 「X Y X Y ...」の形式の文字列を曲線に変換します。
		/// </summary>
		public static bool TryParse(string source, out PolyBezier2D value)
		{
			return TryParse(source, null, out value);
		}

		internal static bool TryParsePoints(string source, IFormatProvider provider, out Vector2[] points)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, out numbers) || numbers == null || numbers.Length % 2 != 0)
			{
				points = null;
				return false;
			}

			points = Polyline2D.PointsFromDoubles(numbers);
			return true;
		}

		/// <summary>
		/// 曲線を「X Y X Y ...」の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 曲線を「X Y X Y ...」の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return new Polyline2D(this.Points).ToString(format, provider);
		}

		#endregion
	}
}
