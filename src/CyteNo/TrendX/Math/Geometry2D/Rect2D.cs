namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Linq;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using Windows = System.Windows;

	/// <summary>
	/// 座標軸に平行な二次元の矩形を表現します。
	/// </summary>
	/// <remarks>
	/// Y軸は上向きで、<see cref="Origin"/>は左下の頂点、<see cref="Size"/>は幅と高さです。
	/// <see cref="Empty"/>は大きさが負の無限大の矩形で、点や矩形と結合すると相手がそのまま残ります。
	/// </remarks>
	[Serializable]
	public struct Rect2D : IFormattable
	{
		/// <summary>
		/// 左下の頂点を示します。
		/// </summary>
		public Vector2 Origin;

		/// <summary>
		/// 幅と高さを示します。
		/// </summary>
		public Vector2 Size;

		/// <summary>
		/// 空の矩形を示します。
		/// </summary>
		public static readonly Rect2D Empty = new Rect2D(
			new Vector2(double.PositiveInfinity, double.PositiveInfinity),
			new Vector2(double.NegativeInfinity, double.NegativeInfinity));

		public Rect2D(Vector2 origin, Vector2 size)
		{
			this.Origin = origin;
			this.Size = size;
		}

		public Rect2D(double x, double y, double width, double height)
			: this(new Vector2(x, y), new Vector2(width, height))
		{
		}

		/// <summary>
		/// 中心と大きさから矩形を生成します。
		/// </summary>
		public static Rect2D FromCenterSize(Vector2 center, Vector2 size)
		{
			return new Rect2D(center - size / 2d, size);
		}

		#region プロパティ

		/// <summary>
		/// 空の矩形 (幅か高さが負) かどうかを取得します。
		/// </summary>
		public bool IsEmpty
		{
			get { return this.Size.X < 0d || this.Size.Y < 0d; }
		}

		/// <summary>
		/// 平面全体を覆う、大きさが無限または最大値の矩形かどうかを取得します。
		/// </summary>
		public bool IsMaxValue
		{
			get
			{
				return double.IsPositiveInfinity(this.Size.X) || double.IsPositiveInfinity(this.Size.Y)
					|| this.Size.X >= double.MaxValue || this.Size.Y >= double.MaxValue;
			}
		}

		public double Left
		{
			get { return this.Origin.X; }
		}

		public double Right
		{
			get { return this.Origin.X + this.Size.X; }
		}

		public double Bottom
		{
			get { return this.Origin.Y; }
		}

		public double Top
		{
			get { return this.Origin.Y + this.Size.Y; }
		}

		public Vector2 BottomLeft
		{
			get { return this.Origin; }
		}

		public Vector2 BottomRight
		{
			get { return new Vector2(this.Right, this.Bottom); }
		}

		public Vector2 TopLeft
		{
			get { return new Vector2(this.Left, this.Top); }
		}

		public Vector2 Center
		{
			get { return this.Origin + this.Size / 2d; }
		}

		/// <summary>
		/// この矩形自身を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get { return this; }
		}

		/// <summary>
		/// 四つの頂点を、左下から反時計回りに取得します。
		/// </summary>
		public Vector2[] Points
		{
			get { return new[] { this.BottomLeft, this.BottomRight, this.Origin + this.Size, this.TopLeft }; }
		}

		/// <summary>
		/// 四つの辺を、左下の頂点から反時計回りに取得します。
		/// </summary>
		public Line2D[] Edges
		{
			get { return new Polygon2D(this.Points).Edges.ToArray(); }
		}

		#endregion

		#region 結合、交差、包含

		/// <summary>
		/// 点を含むように矩形を広げます。
		/// </summary>
		public void Unite(Vector2 point)
		{
			if (this.IsEmpty)
			{
				this = new Rect2D(point, Vector2.Zero);
				return;
			}

			double left = Math.Min(this.Left, point.X), bottom = Math.Min(this.Bottom, point.Y);
			double right = Math.Max(this.Right, point.X), top = Math.Max(this.Top, point.Y);
			this = new Rect2D(left, bottom, right - left, top - bottom);
		}

		/// <summary>
		/// 矩形を含むように矩形を広げます。
		/// </summary>
		public void Unite(Rect2D rect)
		{
			if (rect.IsEmpty)
			{
				return;
			}

			if (this.IsEmpty)
			{
				this = rect;
				return;
			}

			double left = Math.Min(this.Left, rect.Left), bottom = Math.Min(this.Bottom, rect.Bottom);
			double right = Math.Max(this.Right, rect.Right), top = Math.Max(this.Top, rect.Top);
			this = new Rect2D(left, bottom, right - left, top - bottom);
		}

		public static Rect2D Unite(Rect2D rect, Vector2 point)
		{
			rect.Unite(point);
			return rect;
		}

		public static Rect2D Unite(Rect2D rect0, Rect2D rect1)
		{
			rect0.Unite(rect1);
			return rect0;
		}

		/// <summary>
		/// この矩形を、指定された矩形との共通部分にします。共通部分がなければ<see cref="Empty"/>になります。
		/// </summary>
		public void Intersect(Rect2D rect)
		{
			if (this.IsEmpty || rect.IsEmpty)
			{
				this = Empty;
				return;
			}

			double left = Math.Max(this.Left, rect.Left), bottom = Math.Max(this.Bottom, rect.Bottom);
			double right = Math.Min(this.Right, rect.Right), top = Math.Min(this.Top, rect.Top);
			this = left <= right && bottom <= top ? new Rect2D(left, bottom, right - left, top - bottom) : Empty;
		}

		public static Rect2D Intersect(Rect2D rect0, Rect2D rect1)
		{
			rect0.Intersect(rect1);
			return rect0;
		}

		/// <summary>
		/// 指定された矩形と共通部分 (境界を含む) を持つかどうかを判定します。
		/// </summary>
		public bool IntersectsWith(Rect2D rect)
		{
			if (this.IsEmpty || rect.IsEmpty)
			{
				return false;
			}

			return rect.Left <= this.Right && rect.Right >= this.Left && rect.Bottom <= this.Top && rect.Top >= this.Bottom;
		}

		/// <summary>
		/// 指定された点を含む (境界を含む) かどうかを判定します。
		/// </summary>
		public bool Contains(Vector2 point)
		{
			return !this.IsEmpty && point.X >= this.Left && point.X <= this.Right && point.Y >= this.Bottom && point.Y <= this.Top;
		}

		/// <summary>
		/// 指定された矩形を完全に含む (境界を含む) かどうかを判定します。
		/// </summary>
		public bool Contains(Rect2D rect)
		{
			return !rect.IsEmpty && this.Contains(rect.Origin) && this.Contains(rect.Origin + rect.Size);
		}

		/// <summary>
		/// 指定された矩形に完全に含まれるかどうかを判定します。
		/// </summary>
		public bool IsContainedBy(Rect2D rect)
		{
			return rect.Contains(this);
		}

		/// <summary>
		/// 指定された回転した矩形に完全に含まれる (境界を含む) かどうかを判定します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			return !this.IsEmpty && this.Points.All(rotatedRect.Contains);
		}

		#endregion

		#region 大きさの調整

		/// <summary>
		/// 四方に指定された幅だけ広げます。
		/// </summary>
		public void Inflate(double width)
		{
			this.Inflate(new Vector2(width, width));
		}

		/// <summary>
		/// 左右にX成分、上下にY成分だけ広げます。
		/// </summary>
		public void Inflate(Vector2 size)
		{
			if (this.IsEmpty)
			{
				return;
			}

			this.Origin -= size;
			this.Size += size * 2d;
		}

		public static Rect2D Inflate(Rect2D rect, double width)
		{
			rect.Inflate(width);
			return rect;
		}

		public static Rect2D Inflate(Rect2D rect, Vector2 size)
		{
			rect.Inflate(size);
			return rect;
		}

		/// <summary>
		/// 負の幅や高さを、同じ範囲を覆う正の値に直します。
		/// </summary>
		public void Regulate()
		{
			if (this.Size.X < 0d)
			{
				this.Origin.X += this.Size.X;
				this.Size.X = -this.Size.X;
			}

			if (this.Size.Y < 0d)
			{
				this.Origin.Y += this.Size.Y;
				this.Size.Y = -this.Size.Y;
			}
		}

		#endregion

		#region 変換

		/// <summary>
		/// 行列で変換した頂点を含む、座標軸に平行な最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			if (this.IsEmpty)
			{
				return Empty;
			}

			if (matrix.IsIdentity)
			{
				return this;
			}

			return this.Points.Aggregate(Empty, (bounds, point) => Unite(bounds, Vector2.TransformPoint(point, matrix)));
		}

		/// <summary>
		/// 行列で変換した矩形を含む、座標軸に平行な矩形を取得します。矩形では<see cref="GetTransformedBounds"/>と同じです。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.GetTransformedBounds(matrix);
		}

		/// <summary>
		/// 行列で変換した矩形を多角形として取得します。
		/// </summary>
		public static Polygon2D Transform(Rect2D rect, Matrix2D matrix)
		{
			var polygon = new Polygon2D(rect.Points);
			polygon.Transform(matrix);
			return polygon;
		}

		/// <summary>
		/// 行列で変換した矩形を、直角を保った回転した矩形として取得します。
		/// </summary>
		/// <remarks>
		/// 詳細は「<see cref="RotatedRect2D.TransformOrthogonally"/>」を参照してください。
		/// </remarks>
		public static RotatedRect2D TransformOrthogonally(Rect2D rect, Matrix2D matrix)
		{
			var result = new RotatedRect2D(rect);
			result.TransformOrthogonally(matrix);
			return result;
		}

		/// <summary>
		/// 行列で変換した矩形を、それを正しく表せる最も単純な形で取得します。
		/// </summary>
		/// <returns>
		/// 変換後も座標軸に平行なら0 (<paramref name="rectResult"/>)、
		/// 直角が保たれるなら1 (<paramref name="rotatedRectResult"/>)、
		/// それ以外は2 (<paramref name="polygonResult"/>)。使われない出力は既定値です。
		/// </returns>
		public static int TransformSuitably(Rect2D rect, Matrix2D matrix, out Rect2D rectResult, out RotatedRect2D rotatedRectResult, out Polygon2D polygonResult)
		{
			rectResult = default(Rect2D);
			rotatedRectResult = default(RotatedRect2D);
			polygonResult = default(Polygon2D);

			bool keepsAxes = (RealType.IsTiny(matrix.M12) && RealType.IsTiny(matrix.M21))
				|| (RealType.IsTiny(matrix.M11) && RealType.IsTiny(matrix.M22));
			if (keepsAxes)
			{
				rectResult = rect.GetTransformedBounds(matrix);
				return 0;
			}

			if (IsAngleKeeping(matrix))
			{
				rotatedRectResult = TransformOrthogonally(rect, matrix);
				return 1;
			}

			polygonResult = Transform(rect, matrix);
			return 2;
		}

		/// <summary>
		/// 行列が直交する二方向を直交する二方向に移す (回転、一様な拡大縮小、鏡映のみ) かどうかを判定します。
		/// </summary>
		internal static bool IsAngleKeeping(Matrix2D matrix)
		{
			var x = matrix.Row1;
			var y = matrix.Row2;
			double scale = Math.Max(x.SquareLength, y.SquareLength);
			return Math.Abs(Vector2.DotProduct(x, y)) <= RealType.TinyValue * scale
				&& Math.Abs(x.SquareLength - y.SquareLength) <= RealType.TinyValue * scale;
		}

		/// <summary>
		/// この矩形から <see cref="Windows.Media.Geometry"/> を作成します。
		/// </summary>
		public Windows.Media.Geometry GetWindowsGeometry()
		{
			return new Windows.Media.RectangleGeometry((Windows.Rect)this);
		}

		/// <summary>
		/// WPFの矩形に変換します。空の矩形は<see cref="Windows.Rect.Empty"/>になります。
		/// </summary>
		public static explicit operator Windows.Rect(Rect2D rect)
		{
			if (rect.IsEmpty)
			{
				return Windows.Rect.Empty;
			}

			return new Windows.Rect(rect.Origin.X, rect.Origin.Y, rect.Size.X, rect.Size.Y);
		}

		#endregion

		#region 文字列表現

		/// <summary>
		/// "X,Y,幅,高さ" の形式の文字列を<see cref="Rect2D"/>に変換を試みます。失敗した場合は<see cref="Empty"/>が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Rect2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 4, out numbers))
			{
				value = Empty;
				return false;
			}

			value = new Rect2D(numbers[0], numbers[1], numbers[2], numbers[3]);
			return true;
		}

		public static bool TryParse(string source, out Rect2D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.X, this.Origin.Y, this.Size.X, this.Size.Y });
		}

		#endregion
	}
}
