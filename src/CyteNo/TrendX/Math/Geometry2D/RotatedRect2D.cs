namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Linq;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using Windows = System.Windows;

	/// <summary>
	/// 回転した二次元の矩形を表現します。
	/// </summary>
	/// <remarks>
	/// <see cref="Origin"/>の頂点から、<see cref="Angle"/>の方向に幅 (Size.X)、
	/// それに反時計回りで直交する方向に高さ (Size.Y) を持つ矩形です。
	/// 回転を戻した座標系 (<see cref="Origin"/>を中心に-Angleだけ回転) では<see cref="GetRect"/>の矩形になります。
	/// </remarks>
	[Serializable]
	public struct RotatedRect2D : IFormattable
	{
		/// <summary>
		/// 基準の頂点を示します。
		/// </summary>
		public Vector2 Origin;

		/// <summary>
		/// 幅と高さを示します。
		/// </summary>
		public Vector2 Size;

		/// <summary>
		/// 幅の方向の、X軸から反時計回りの角度 (ラジアン) を示します。
		/// </summary>
		public double Angle;

		/// <summary>
		/// 空の矩形を示します。
		/// </summary>
		public static readonly RotatedRect2D Empty = new RotatedRect2D(Rect2D.Empty);

		public RotatedRect2D(Vector2 origin, Vector2 size, double angle)
		{
			this.Origin = origin;
			this.Size = size;
			this.Angle = angle;
		}

		public RotatedRect2D(Vector2 origin, Vector2 size)
			: this(origin, size, 0d)
		{
		}

		public RotatedRect2D(Rect2D rect, double angle)
			: this(rect.Origin, rect.Size, angle)
		{
		}

		public RotatedRect2D(Rect2D rect)
			: this(rect.Origin, rect.Size, 0d)
		{
		}

		public RotatedRect2D(double x, double y, double width, double height, double angle)
			: this(new Vector2(x, y), new Vector2(width, height), angle)
		{
		}

		public RotatedRect2D(double x, double y, double width, double height)
			: this(x, y, width, height, 0d)
		{
		}

		/// <summary>
		/// 中心と大きさと角度から矩形を生成します。
		/// </summary>
		public static RotatedRect2D FromCenterSizeAngle(Vector2 center, Vector2 size, double angle)
		{
			var result = new RotatedRect2D(Vector2.Zero, size, angle);
			result.Origin = center - result.DiagonalVector / 2d;
			return result;
		}

		/// <summary>
		/// 対角の二点と角度から矩形を生成します。大きさが負にならないよう頂点が選ばれます。
		/// </summary>
		public static RotatedRect2D FromPointsAngle(Vector2 point0, Vector2 point1, double angle)
		{
			var diagonal = Vector2.Rotate(point1 - point0, -angle);
			var result = new RotatedRect2D(point0, diagonal, angle);
			result.Regulate();
			return result;
		}

		#region プロパティ

		/// <summary>
		/// 空の矩形 (幅か高さが負の無限大) かどうかを取得します。
		/// </summary>
		public bool IsEmpty
		{
			get { return double.IsNegativeInfinity(this.Size.X) || double.IsNegativeInfinity(this.Size.Y); }
		}

		/// <summary>
		/// 幅の辺を表すベクトルを取得します。
		/// </summary>
		public Vector2 WidthVector
		{
			get { return Vector2.PolarVector(this.Size.X, this.Angle); }
		}

		/// <summary>
		/// 高さの辺を表すベクトルを取得します。
		/// </summary>
		public Vector2 HeightVector
		{
			get { return Vector2.PolarVector(this.Size.Y, this.Angle + AngleType.Pi / 2d); }
		}

		/// <summary>
		/// 基準の頂点から対角の頂点へのベクトルを取得します。
		/// </summary>
		public Vector2 DiagonalVector
		{
			get { return this.WidthVector + this.HeightVector; }
		}

		public Vector2 Center
		{
			get { return this.Origin + this.DiagonalVector / 2d; }
		}

		/// <summary>
		/// 幅と高さの辺を表すベクトルを取得します。
		/// </summary>
		public void GetSizeVectors(out Vector2 widthVector, out Vector2 heightVector)
		{
			widthVector = this.WidthVector;
			heightVector = this.HeightVector;
		}

		/// <summary>
		/// 四つの頂点を、基準の頂点から幅、対角、高さの順に取得します。
		/// </summary>
		public Vector2[] Points
		{
			get
			{
				Vector2 width, height;
				this.GetSizeVectors(out width, out height);
				return new[] { this.Origin, this.Origin + width, this.Origin + width + height, this.Origin + height };
			}
		}

		/// <summary>
		/// 四つの辺を、<see cref="Points"/>の順に取得します。
		/// </summary>
		public Line2D[] Edges
		{
			get { return new Polygon2D(this.Points).Edges.ToArray(); }
		}

		/// <summary>
		/// 回転を戻した座標系での矩形 (基準の頂点と大きさ) を取得します。
		/// </summary>
		public Rect2D GetRect()
		{
			return new Rect2D(this.Origin, this.Size);
		}

		/// <summary>
		/// 四つの頂点を含む、座標軸に平行な最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get
			{
				if (this.IsEmpty)
				{
					return Rect2D.Empty;
				}

				return this.Points.Aggregate(Rect2D.Empty, Rect2D.Unite);
			}
		}

		public Rect2D RoughBounds
		{
			get { return this.Bounds; }
		}

		#endregion

		#region 判定

		/// <summary>
		/// 指定された点を含む (境界を含む) かどうかを判定します。
		/// </summary>
		public bool Contains(Vector2 point)
		{
			if (this.IsEmpty)
			{
				return false;
			}

			var rect = this.GetRect();
			rect.Regulate();
			return rect.Contains(Vector2.Rotate(point - this.Origin, -this.Angle) + this.Origin);
		}

		/// <summary>
		/// 指定された矩形に完全に含まれるかどうかを判定します。
		/// </summary>
		public bool IsContainedBy(Rect2D rect)
		{
			return !this.IsEmpty && this.Bounds.IsContainedBy(rect);
		}

		/// <summary>
		/// 指定された回転した矩形に完全に含まれる (境界を含む) かどうかを判定します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			return !this.IsEmpty && this.Points.All(rotatedRect.Contains);
		}

		#endregion

		#region 変形

		/// <summary>
		/// 負の幅や高さを、同じ範囲を覆う正の値に直します。角度は変わりません。
		/// </summary>
		public void Regulate()
		{
			if (this.Size.X < 0d)
			{
				this.Origin += this.WidthVector;
				this.Size.X = -this.Size.X;
			}

			if (this.Size.Y < 0d)
			{
				this.Origin += this.HeightVector;
				this.Size.Y = -this.Size.Y;
			}
		}

		/// <summary>
		/// 中心を保ったまま、幅の方向の両側にX成分、高さの方向の両側にY成分だけ広げます。
		/// </summary>
		public void Inflate(Vector2 size)
		{
			if (this.IsEmpty)
			{
				return;
			}

			this.Origin -= Vector2.Rotate(size, this.Angle);
			this.Size += size * 2d;
		}

		public void Inflate(double width, double height)
		{
			this.Inflate(new Vector2(width, height));
		}

		public void Inflate(double width)
		{
			this.Inflate(new Vector2(width, width));
		}

		/// <summary>
		/// 指定された点を中心に回転します。
		/// </summary>
		public void RotateAt(double angle, Vector2 center)
		{
			this.Origin.RotateAt(angle, center);
			this.Angle += angle;
		}

		/// <summary>
		/// 直角を保ったまま行列で変換します。
		/// </summary>
		/// <remarks>
		/// 基準の頂点と幅の辺は行列の通りに移され、高さは変換後の高さの辺の、幅の辺に直交する成分になります。
		/// 鏡映では高さが負になります (<see cref="Regulate"/>で正にできます)。
		/// 直角を保たない行列では近似になります。
		/// </remarks>
		public void TransformOrthogonally(Matrix2D matrix)
		{
			Vector2 width, height;
			this.GetSizeVectors(out width, out height);
			this.Origin.TransformPoint(matrix);
			width.TransformVector(matrix);
			height.TransformVector(matrix);

			var direction = Vector2.Normalize(Vector2.TransformVector(Vector2.PolarVector(1d, this.Angle), matrix));
			var normal = new Vector2(-direction.Y, direction.X);
			this.Angle = direction.Angle;
			this.Size = new Vector2(Vector2.DotProduct(width, direction), Vector2.DotProduct(height, normal));
		}

		/// <summary>
		/// 行列で変換した矩形を多角形として取得します。
		/// </summary>
		public static Polygon2D Transform(RotatedRect2D rotatedRect, Matrix2D matrix)
		{
			var polygon = new Polygon2D(rotatedRect.Points);
			polygon.Transform(matrix);
			return polygon;
		}

		/// <summary>
		/// 行列で変換した矩形を、それを正しく表せる最も単純な形で取得します。
		/// </summary>
		/// <returns>直角が保たれるなら0 (<paramref name="rotatedRectResult"/>)、それ以外は1 (<paramref name="polygonResult"/>)。使われない出力は既定値です。</returns>
		public static int TransformSuitably(RotatedRect2D rotatedRect, Matrix2D matrix, out RotatedRect2D rotatedRectResult, out Polygon2D polygonResult)
		{
			rotatedRectResult = default(RotatedRect2D);
			polygonResult = default(Polygon2D);
			if (Rect2D.IsAngleKeeping(matrix))
			{
				rotatedRectResult = rotatedRect;
				rotatedRectResult.TransformOrthogonally(matrix);
				return 0;
			}

			polygonResult = Transform(rotatedRect, matrix);
			return 1;
		}

		/// <summary>
		/// 行列で変換した頂点を含む、座標軸に平行な最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			if (this.IsEmpty)
			{
				return Rect2D.Empty;
			}

			return this.Points.Aggregate(Rect2D.Empty, (bounds, point) => Rect2D.Unite(bounds, Vector2.TransformPoint(point, matrix)));
		}

		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.GetTransformedBounds(matrix);
		}

		/// <summary>
		/// この矩形から <see cref="Windows.Media.Geometry"/> を作成します。
		/// </summary>
		public Windows.Media.Geometry GetWindowsGeometry()
		{
			return Polyline2D.GetWindowsGeometry(this.Points, true);
		}

		#endregion

		#region 文字列表現

		/// <summary>
		/// "X,Y,幅,高さ,角度" (角度は度単位) の形式の文字列を<see cref="RotatedRect2D"/>に変換を試みます。
		/// 失敗した場合は<see cref="Empty"/>が格納されます。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out RotatedRect2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 5, out numbers))
			{
				value = Empty;
				return false;
			}

			value = new RotatedRect2D(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4].ToRadian());
			return true;
		}

		public static bool TryParse(string source, out RotatedRect2D value)
		{
			return TryParse(source, null, out value);
		}

		public override string ToString()
		{
			return this.ToString(null, null);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Origin.X, this.Origin.Y, this.Size.X, this.Size.Y, this.Angle.ToDegree() });
		}

		#endregion
	}
}
