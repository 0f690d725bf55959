namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 閉じた折れ曲線で囲まれた 2 次元の領域です。最後の頂点から最初の頂点へ戻る辺を含みます。
	/// </summary>
	/// <remarks>
	/// 点の並び方は <see cref="PolyCurvePointType2D"/> を参照してください。
	/// </remarks>
	public struct PolyCurveArea2D : IFormattable
	{
		/// <summary>
		/// 領域の周を構成する点の配列です。
		/// </summary>
		public PolyCurvePoint2D[] Points;

		/// <summary>
		/// 点の配列を指定して初期化します。配列は複製されません。
		/// </summary>
		public PolyCurveArea2D(params PolyCurvePoint2D[] points)
		{
			this.Points = points;
		}

		/// <summary>
		/// 周の辺 (<see cref="Line2D"/>、<see cref="Arc2D"/>、<see cref="EllipticalArc2D"/>、<see cref="Bezier2D"/>) を順に取得します。
		/// </summary>
		public IEnumerable<object> Edges
		{
			get { return PolyCurve2D.GetEdges(this.Points, true); }
		}

		/// <summary>
		/// 領域の複製を取得します。点の配列も複製されます。
		/// </summary>
		public PolyCurveArea2D Clone()
		{
			return new PolyCurveArea2D(PolyCurve2D.ClonePoints(this.Points));
		}

		/// <summary>
		/// 指定した点が領域の内側にあるかどうかを取得します。
		/// </summary>
		/// <remarks>
		/// 曲線の辺は、領域の大きさの 1 万分の 1 以内の誤差の折れ線に置き換えて判定します。
		/// </remarks>
		public bool Contains(Vector2 point)
		{
			var bounds = this.Bounds;
			if (bounds.IsEmpty)
			{
				return false;
			}

			var difference = System.Math.Max(System.Math.Abs(bounds.Size.X), System.Math.Abs(bounds.Size.Y)) * 1e-4;
			var outline = new List<Vector2>();
			foreach (var edge in this.Edges)
			{
				Polyline2D piece;
				if (edge is Arc2D)
				{
					var arc = (Arc2D)edge;
					piece = arc.GetPseudoPolyline(System.Math.Min(arc.GetPseudoDivisionCount(difference), 1000));
				}
				else if (edge is EllipticalArc2D)
				{
					var ellipticalArc = (EllipticalArc2D)edge;
					piece = ellipticalArc.GetPseudoPolyline(System.Math.Min(ellipticalArc.GetPseudoDivisionCount(difference), 1000));
				}
				else if (edge is Bezier2D)
				{
					piece = ((Bezier2D)edge).GetPseudoPolyline(64);
				}
				else
				{
					piece = new Polyline2D(((Line2D)edge).Start, ((Line2D)edge).End);
				}

				// Each piece ends where the next begins, so its last point is left to the next.
				outline.AddRange(piece.Points.Take(piece.Points.Length - 1));
			}

			return new Polygon2D(outline.ToArray()).Contains(point);
		}

		#region 範囲

		/// <summary>
		/// 領域を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get { return PolyCurve2D.GetBounds(this.Points, true, false); }
		}

		/// <summary>
		/// 領域を包む大まかな矩形を取得します。ベジェ曲線は制御点も含めた矩形になります。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return PolyCurve2D.GetBounds(this.Points, true, true); }
		}

		/// <summary>
		/// 指定した行列で変形した後の領域を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の領域を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		/// <summary>
		/// 領域が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var area = this;
			return CurveUtility2D.IsContainedBy(area.GetTransformedBounds, rotatedRect);
		}

		#endregion
		#region 変形と変換

		/// <summary>
		/// 領域を指定した行列で変形します。円弧の扱いは <see cref="PolyCurve2D.Transform(Matrix2D)"/> と同じです。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			this.Points = PolyCurve2D.TransformPoints(this.Points, matrix);
		}

		/// <summary>
		/// 領域の複製を指定した行列で変形したものを取得します。
		/// </summary>
		public static PolyCurveArea2D Transform(PolyCurveArea2D polyCurveArea, Matrix2D matrix)
		{
			var result = polyCurveArea.Clone();
			result.Transform(matrix);
			return result;
		}

		/// <summary>
		/// 領域を表す WPF のジオメトリ (閉じて塗られる図形) を作成します。
		/// </summary>
		public System.Windows.Media.Geometry GetWindowsGeometry()
		{
			return PolyCurve2D.GetWindowsGeometry(this.Points, true);
		}

		/// <summary>
		/// 領域を、全て線分なら多角形に、線分とベジェ曲線だけならポリベジェ領域に置き換えます。
		/// </summary>
		/// <returns>置き換えられたときは 0、円弧か楕円弧を含むときは 1。</returns>
		public int Optimize(out Polygon2D polygon, out PolyBezierArea2D polyBezierArea)
		{
			Vector2[] linePoints, bezierPoints;
			var result = PolyCurve2D.Optimize(this.Points, true, out linePoints, out bezierPoints);
			polygon = new Polygon2D(linePoints);
			polyBezierArea = new PolyBezierArea2D(bezierPoints);
			return result;
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列を領域に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out PolyCurveArea2D value)
		{
			PolyCurvePoint2D[] points;
			var result = PolyCurve2D.TryParsePoints(source, provider, out points);
			value = new PolyCurveArea2D(points);
			return result;
		}

		/// <summary>
		/// 「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列を領域に変換します。
		/// </summary>
		public static bool TryParse(string source, out PolyCurveArea2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 領域を「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 領域を「種類 X Y 種類 X Y ...」(種類は数値) の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return PolyCurve2D.ToString(this.Points, format, provider);
		}

		#endregion
	}
}
