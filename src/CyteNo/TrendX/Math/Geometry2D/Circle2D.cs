namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 中心と半径で表される 2 次元の円です。
	/// </summary>
	public struct Circle2D : IFormattable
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
		/// 中心と半径を指定して初期化します。
		/// </summary>
		public Circle2D(Vector2 center, double radius)
		{
			this.Center = center;
			this.Radius = radius;
		}

		/// <summary>
		/// 中心の座標と半径を指定して初期化します。
		/// </summary>
		public Circle2D(double centerX, double centerY, double radius)
			: this(new Vector2(centerX, centerY), radius)
		{
		}

		/// <summary>
		/// 円を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get
			{
				var r = System.Math.Abs(this.Radius);
				return Rect2D.Unite(
					Rect2D.Unite(Rect2D.Empty, new Vector2(this.Center.X - r, this.Center.Y - r)),
					new Vector2(this.Center.X + r, this.Center.Y + r));
			}
		}

		/// <summary>
		/// 円を包む矩形を取得します。円では <see cref="Bounds"/> と同じです。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return this.Bounds; }
		}

		/// <summary>
		/// 指定した行列で変形した後の円 (一般には楕円) を包む最小の矩形を取得します。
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
		/// 指定した行列で変形した後の円を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		/// <summary>
		/// 指定した点が円の内側 (周上を含む) にあるかどうかを取得します。
		/// </summary>
		public bool Contains(Vector2 point)
		{
			return (point - this.Center).Length <= System.Math.Abs(this.Radius);
		}

		/// <summary>
		/// 指定した点から円周までの距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			return System.Math.Abs((point - this.Center).Length - System.Math.Abs(this.Radius));
		}

		/// <summary>
		/// 指定した線分が円周と交わるかどうかを取得します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			return new Arc2D(this, 0d, AngleType.Pi * 2d).IntersectsWith(line);
		}

		/// <summary>
		/// 円が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			return new Ellipse2D(this.Center, new Vector2(this.Radius, this.Radius), 0d).IsContainedBy(rotatedRect);
		}

		/// <summary>
		/// 指定した許容誤差で円を多角形に近似するときの分割数を取得します。
		/// </summary>
		/// <param name="difference">円周と近似した辺との最大の隔たり。</param>
		public int GetPseudoDivisionCount(double difference)
		{
			return Arc2D.GetPseudoDivisionCount(this.Radius, AngleType.Pi * 2d, difference, 4);
		}

		/// <summary>
		/// 円周上に等間隔に並んだ頂点で円を近似した多角形を取得します。
		/// </summary>
		/// <param name="divisionCount">頂点の数。</param>
		public Polygon2D GetPseudoPolygon(int divisionCount)
		{
			return new Polygon2D(this.GetApproximation((uint)System.Math.Max(divisionCount, 0), false));
		}

		/// <summary>
		/// 円周上に角度 0 から等間隔に並んだ点の配列を取得します。
		/// </summary>
		/// <param name="pointCount">円周を分ける点の数。</param>
		/// <param name="closes">true なら最初の点を末尾にもう一度加え、閉じた折れ線にします。</param>
		public Vector2[] GetApproximation(uint pointCount, bool closes)
		{
			var count = (int)pointCount;
			var result = new Vector2[closes && count > 0 ? count + 1 : count];
			for (int i = 0; i < count; i++)
			{
				var angle = AngleType.Pi * 2d * i / count;
				result[i] = new Vector2(
					this.Center.X + this.Radius * System.Math.Cos(angle),
					this.Center.Y + this.Radius * System.Math.Sin(angle));
			}

			if (result.Length > count)
			{
				result[count] = result[0];
			}

			return result;
		}

		/// <summary>
		/// 円を表す WPF のジオメトリを作成します。
		/// </summary>
		public Geometry GetWindowsGeometry()
		{
			return new EllipseGeometry(
				new System.Windows.Point(this.Center.X, this.Center.Y), this.Radius, this.Radius);
		}

		/// <summary>
		/// 行列を回転・反転と等倍の拡大縮小とみなして円を変形します。
		/// </summary>
		/// <remarks>
		/// 半径には行列式の絶対値の平方根を掛けます。等倍でない拡大縮小を含む行列では
		/// <see cref="TransformSuitably"/> を使ってください。
		/// </remarks>
		public void TransformOrthogonally(Matrix2D matrix)
		{
			this.Center.TransformPoint(matrix);
			this.Radius *= System.Math.Sqrt(System.Math.Abs(matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21));
		}

		/// <summary>
		/// 円を指定した行列で変形した楕円を取得します。
		/// </summary>
		public static Ellipse2D Transform(Circle2D circle, Matrix2D matrix)
		{
			var ellipse = new Ellipse2D(circle.Center, new Vector2(circle.Radius, circle.Radius), 0d);
			ellipse.Transform(matrix);
			return ellipse;
		}

		/// <summary>
		/// 円を指定した行列で変形し、円のままでいられるなら円を、そうでなければ楕円を返します。
		/// </summary>
		/// <returns>円になったときは 0 (<paramref name="circleResult"/> が有効)、楕円になったときは 1 (<paramref name="ellipseResult"/> が有効)。</returns>
		public static int TransformSuitably(Circle2D circle, Matrix2D matrix, out Circle2D circleResult, out Ellipse2D ellipseResult)
		{
			if (IsSimilarity(matrix))
			{
				circleResult = circle;
				circleResult.TransformOrthogonally(matrix);
				ellipseResult = default(Ellipse2D);
				return 0;
			}

			circleResult = circle;
			ellipseResult = Transform(circle, matrix);
			return 1;
		}

		/// <summary>
		/// The linear part maps circles to circles when its two rows are perpendicular and of equal
		/// length, that is a rotation or a reflection with a uniform scale.
		/// </summary>
		internal static bool IsSimilarity(Matrix2D matrix)
		{
			var lengthX = matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12;
			var lengthY = matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22;
			var dot = matrix.M11 * matrix.M21 + matrix.M12 * matrix.M22;
			var scale = System.Math.Max(lengthX, lengthY);
			return System.Math.Abs(lengthX - lengthY) <= scale * 1e-9 && System.Math.Abs(dot) <= scale * 1e-9;
		}

		#region 文字列との変換

		/// <summary>
		/// 「中心X 中心Y 半径」の形式の文字列を円に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Circle2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 3, out numbers))
			{
				value = default(Circle2D);
				return false;
			}

			value = new Circle2D(numbers[0], numbers[1], numbers[2]);
			return true;
		}

		/// <summary>
		/// 「中心X 中心Y 半径」の形式の文字列を円に変換します。
		/// </summary>
		public static bool TryParse(string source, out Circle2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 円を「中心X 中心Y 半径」の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 円を「中心X 中心Y 半径」の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[] { this.Center.X, this.Center.Y, this.Radius });
		}

		#endregion
	}
}
