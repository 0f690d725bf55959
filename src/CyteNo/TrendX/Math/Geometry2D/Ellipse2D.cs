namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 中心、X 軸方向と Y 軸方向の半径、および軸の傾きで表される 2 次元の楕円です。
	/// </summary>
	/// <remarks>
	/// パラメータ t の点は <c>Center + R(Angle) (Radius.X cos t, Radius.Y sin t)</c> です
	/// (R は回転)。楕円弧の角度範囲はこのパラメータで表します。
	/// </remarks>
	public struct Ellipse2D : IFormattable
	{
		/// <summary>
		/// 楕円の中心です。
		/// </summary>
		public Vector2 Center;

		/// <summary>
		/// 楕円の軸方向の半径 (X: 主軸、Y: 副軸) です。
		/// </summary>
		public Vector2 Radius;

		/// <summary>
		/// 楕円の X 軸の傾き (ラジアン) です。
		/// </summary>
		public double Angle;

		/// <summary>
		/// 中心、半径、傾きを指定して初期化します。
		/// </summary>
		public Ellipse2D(Vector2 center, Vector2 radius, double angle)
		{
			this.Center = center;
			this.Radius = radius;
			this.Angle = angle;
		}

		/// <summary>
		/// 中心から X 軸方向の頂点へのベクトルを取得します。
		/// </summary>
		public Vector2 RadiusXVector
		{
			get { return new Vector2(this.Radius.X * System.Math.Cos(this.Angle), this.Radius.X * System.Math.Sin(this.Angle)); }
		}

		/// <summary>
		/// 中心から Y 軸方向の頂点へのベクトルを取得します。
		/// </summary>
		public Vector2 RadiusYVector
		{
			get { return new Vector2(-this.Radius.Y * System.Math.Sin(this.Angle), this.Radius.Y * System.Math.Cos(this.Angle)); }
		}

		/// <summary>
		/// The point at parameter t.
		/// </summary>
		internal Vector2 GetPoint(double t)
		{
			return this.Center + this.RadiusXVector * System.Math.Cos(t) + this.RadiusYVector * System.Math.Sin(t);
		}

		/// <summary>
		/// The point in the frame where the ellipse is the unit circle about the origin.
		/// </summary>
		internal Vector2 ToUnitCircle(Vector2 point)
		{
			var d = point - this.Center;
			var cos = System.Math.Cos(this.Angle);
			var sin = System.Math.Sin(this.Angle);
			return new Vector2(
				(d.X * cos + d.Y * sin) / this.Radius.X,
				(-d.X * sin + d.Y * cos) / this.Radius.Y);
		}

		/// <summary>
		/// 楕円を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get
			{
				var x = this.RadiusXVector;
				var y = this.RadiusYVector;
				var halfWidth = System.Math.Sqrt(x.X * x.X + y.X * y.X);
				var halfHeight = System.Math.Sqrt(x.Y * x.Y + y.Y * y.Y);
				return CurveUtility2D.GetBounds(
					new Vector2(this.Center.X - halfWidth, this.Center.Y - halfHeight),
					new Vector2(this.Center.X + halfWidth, this.Center.Y + halfHeight));
			}
		}

		/// <summary>
		/// 楕円を包む矩形を取得します。楕円では <see cref="Bounds"/> と同じです。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return this.Bounds; }
		}

		/// <summary>
		/// 指定した行列で変形した後の楕円を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			var ellipse = this;
			ellipse.Transform(matrix);
			return ellipse.Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の楕円を包む、軸に平行な大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			return this.RoughBounds.GetTransformedRoughBounds(matrix);
		}

		/// <summary>
		/// 指定した点が楕円の内側 (周上を含む) にあるかどうかを取得します。
		/// </summary>
		public bool Contains(Vector2 point)
		{
			if (this.Radius.X == 0d || this.Radius.Y == 0d)
			{
				return false;
			}

			var local = this.ToUnitCircle(point);
			return local.X * local.X + local.Y * local.Y <= 1d + 1e-12;
		}

		/// <summary>
		/// 指定した点から楕円の周までの距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			var ellipse = this;
			return CurveUtility2D.GetDistance(ellipse.GetPoint, point, 0d, AngleType.Pi * 2d, 64);
		}

		/// <summary>
		/// 指定した線分が楕円の周と交わるかどうかを取得します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			return new EllipticalArc2D(this, 0d, AngleType.Pi * 2d).IntersectsWith(line);
		}

		/// <summary>
		/// 楕円が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var ellipse = this;
			return CurveUtility2D.IsContainedBy(ellipse.GetTransformedBounds, rotatedRect);
		}

		/// <summary>
		/// 指定した許容誤差で楕円を多角形に近似するときの分割数を取得します。
		/// </summary>
		/// <param name="difference">楕円の周と近似した辺との最大の隔たり。</param>
		public int GetPseudoDivisionCount(double difference)
		{
			var radius = System.Math.Max(System.Math.Abs(this.Radius.X), System.Math.Abs(this.Radius.Y));
			return Arc2D.GetPseudoDivisionCount(radius, AngleType.Pi * 2d, difference, 4);
		}

		/// <summary>
		/// パラメータを等分した点を頂点とする、楕円を近似した多角形を取得します。
		/// </summary>
		/// <param name="divisionCount">頂点の数。</param>
		public Polygon2D GetPseudoPolygon(int divisionCount)
		{
			var count = System.Math.Max(divisionCount, 0);
			var points = new Vector2[count];
			for (int i = 0; i < count; i++)
			{
				points[i] = this.GetPoint(AngleType.Pi * 2d * i / count);
			}

			return new Polygon2D(points);
		}

		/// <summary>
		/// 楕円を表す WPF のジオメトリを作成します。
		/// </summary>
		public Geometry GetWindowsGeometry()
		{
			var geometry = new EllipseGeometry(
				new System.Windows.Point(this.Center.X, this.Center.Y), this.Radius.X, this.Radius.Y);
			if (this.Angle != 0d)
			{
				geometry.Transform = new RotateTransform(this.Angle.ToDegree(), this.Center.X, this.Center.Y);
			}

			return geometry;
		}

		/// <summary>
		/// 楕円を指定した行列で変形します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			double shift;
			bool reverses;
			this.Transform(matrix, out shift, out reverses);
		}

		/// <summary>
		/// Transforms the ellipse and tells how the parameter moved: the old point at t is now at
		/// parameter (reverses ? shift - t : t - shift). The new axes come from the singular value
		/// decomposition of the matrix times the old axes; when those images are already
		/// perpendicular the X axis is kept as the X axis.
		/// </summary>
		internal void Transform(Matrix2D matrix, out double shift, out bool reverses)
		{
			var x = this.RadiusXVector;
			var y = this.RadiusYVector;
			x.TransformVector(matrix);
			y.TransformVector(matrix);
			this.Center.TransformPoint(matrix);

			var xx = x.X * x.X + x.Y * x.Y;
			var yy = y.X * y.X + y.Y * y.Y;
			var xy = x.X * y.X + x.Y * y.Y;
			shift = System.Math.Abs(xy) <= 1e-12 * System.Math.Max(xx, yy)
				? 0d
				: System.Math.Atan2(2d * xy, xx - yy) / 2d;

			var cos = System.Math.Cos(shift);
			var sin = System.Math.Sin(shift);
			var u = x * cos + y * sin;
			var v = y * cos - x * sin;
			reverses = u.X * v.Y - u.Y * v.X < 0d;
			this.Radius = new Vector2(u.Length, v.Length);
			this.Angle = u.Length != 0d
				? System.Math.Atan2(u.Y, u.X)
				: System.Math.Atan2(v.Y, v.X) - (reverses ? -AngleType.Pi / 2d : AngleType.Pi / 2d);
		}

		/// <summary>
		/// 行列を回転・反転と等倍の拡大縮小とみなして楕円を変形します。
		/// </summary>
		/// <remarks>
		/// 半径には行列式の絶対値の平方根を掛け、傾きは X 軸の像の向きにします。
		/// </remarks>
		public void TransformOrthogonally(Matrix2D matrix)
		{
			var x = this.RadiusXVector;
			x.TransformVector(matrix);
			var scale = System.Math.Sqrt(System.Math.Abs(matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21));
			this.Center.TransformPoint(matrix);
			this.Radius = this.Radius * scale;
			if (x.X != 0d || x.Y != 0d)
			{
				this.Angle = System.Math.Atan2(x.Y, x.X);
			}
		}

		#region 文字列との変換

		/// <summary>
		/// 「中心X 中心Y 半径X 半径Y 傾き(度)」の形式の文字列を楕円に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Ellipse2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 5, out numbers))
			{
				value = default(Ellipse2D);
				return false;
			}

			value = new Ellipse2D(new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]), numbers[4].ToRadian());
			return true;
		}

		/// <summary>
		/// 「中心X 中心Y 半径X 半径Y 傾き(度)」の形式の文字列を楕円に変換します。
		/// </summary>
		public static bool TryParse(string source, out Ellipse2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 楕円を「中心X 中心Y 半径X 半径Y 傾き(度)」の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 楕円を「中心X 中心Y 半径X 半径Y 傾き(度)」の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[]
			{
				this.Center.X, this.Center.Y, this.Radius.X, this.Radius.Y, this.Angle.ToDegree(),
			});
		}

		#endregion
	}
}
