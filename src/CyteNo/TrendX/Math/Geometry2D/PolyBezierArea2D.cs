namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 閉じたポリベジェ曲線で囲まれた 2 次元の領域です。
	/// </summary>
	/// <remarks>
	/// 点は「始点、制御点、制御点、次の始点、制御点、制御点 ...」と並び、n 本の曲線では 3n 個です。
	/// 最後の曲線は最初の点に戻ります。
	/// </remarks>
	public struct PolyBezierArea2D : IFormattable
	{
		/// <summary>
		/// 周の点の配列です。
		/// </summary>
		public Vector2[] Points;

		/// <summary>
		/// 点の配列を指定して初期化します。配列は複製されません。
		/// </summary>
		public PolyBezierArea2D(params Vector2[] points)
		{
			this.Points = points;
		}

		/// <summary>
		/// 周の曲線を 1 本ずつ取得します。
		/// </summary>
		public IEnumerable<Bezier2D> Edges
		{
			get { return PolyBezier2D.GetEdges(this.Points, true); }
		}

		/// <summary>
		/// 領域の複製を取得します。点の配列も複製されます。
		/// </summary>
		public PolyBezierArea2D Clone()
		{
			return new PolyBezierArea2D(this.Points == null ? null : (Vector2[])this.Points.Clone());
		}

		/// <summary>
		/// 指定した点が領域の内側にあるかどうかを取得します。曲線は 1 本を 64 の線分に置き換えて判定します。
		/// </summary>
		public bool Contains(Vector2 point)
		{
			var outline = new List<Vector2>();
			foreach (var edge in this.Edges)
			{
				var piece = edge.GetPseudoPolyline(64).Points;
				outline.AddRange(piece.Take(piece.Length - 1));
			}

			return new Polygon2D(outline.ToArray()).Contains(point);
		}

		#region 範囲

		/// <summary>
		/// 領域を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get { return PolyBezier2D.GetBounds(this.Points, true); }
		}

		/// <summary>
		/// 領域を包む大まかな矩形 (全ての点を包む矩形) を取得します。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return CurveUtility2D.GetBounds(this.Points); }
		}

		/// <summary>
		/// 指定した行列で変形した後の領域を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の領域を包む大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return Transform(this, matrix).RoughBounds;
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
		/// 領域の全ての点を指定した行列で変形します。点は配列の中で動かします。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			new Polyline2D(this.Points).Transform(matrix);
		}

		/// <summary>
		/// 領域の複製を指定した行列で変形したものを取得します。
		/// </summary>
		public static PolyBezierArea2D Transform(PolyBezierArea2D polyBezierArea, Matrix2D matrix)
		{
			var result = polyBezierArea.Clone();
			result.Transform(matrix);
			return result;
		}

		/// <summary>
		/// 領域を表す WPF のジオメトリ (閉じて塗られる図形) を作成します。
		/// </summary>
		public System.Windows.Media.Geometry GetWindowsGeometry()
		{
			return PolyBezier2D.GetWindowsGeometry(this.Points, true);
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「X Y X Y ...」の形式の文字列を領域に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out PolyBezierArea2D value)
		{
			Vector2[] points;
			var result = PolyBezier2D.TryParsePoints(source, provider, out points);
			value = new PolyBezierArea2D(points);
			return result;
		}

		/// <summary>
		/// 「X Y X Y ...」の形式の文字列を領域に変換します。
		/// </summary>
		public static bool TryParse(string source, out PolyBezierArea2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 領域を「X Y X Y ...」の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 領域を「X Y X Y ...」の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return new Polyline2D(this.Points).ToString(format, provider);
		}

		#endregion
	}
}
