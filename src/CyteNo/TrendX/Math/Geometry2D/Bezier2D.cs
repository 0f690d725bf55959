namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Algebra;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 始点と、始点から見た終点および 2 つの制御点で表される 2 次元の 3 次ベジェ曲線です。
	/// </summary>
	public struct Bezier2D : IFormattable
	{
		/// <summary>
		/// 始点です。
		/// </summary>
		public Vector2 Origin;

		/// <summary>
		/// 始点から終点へのベクトルです。
		/// </summary>
		public Vector2 Vector;

		/// <summary>
		/// 始点から 1 つめの制御点へのベクトルです。
		/// </summary>
		public Vector2 ControlVector0;

		/// <summary>
		/// 始点から 2 つめの制御点へのベクトルです。
		/// </summary>
		public Vector2 ControlVector1;

		/// <summary>
		/// 始点と、始点から見た終点、制御点のベクトルを指定して初期化します。
		/// </summary>
		public Bezier2D(Vector2 origin, Vector2 vector, Vector2 controlVector0, Vector2 controlVector1)
		{
			this.Origin = origin;
			this.Vector = vector;
			this.ControlVector0 = controlVector0;
			this.ControlVector1 = controlVector1;
		}

		/// <summary>
		/// The curve through the four points in order: start, first control, second control, end.
		/// </summary>
		internal static Bezier2D FromPoints(Vector2 start, Vector2 control0, Vector2 control1, Vector2 end)
		{
			return new Bezier2D(start, end - start, control0 - start, control1 - start);
		}

		/// <summary>
		/// 始点を取得します。
		/// </summary>
		public Vector2 Start
		{
			get { return this.Origin; }
		}

		/// <summary>
		/// 終点を取得します。
		/// </summary>
		public Vector2 End
		{
			get { return this.Origin + this.Vector; }
		}

		/// <summary>
		/// 1 つめの制御点を取得します。
		/// </summary>
		public Vector2 Control0
		{
			get { return this.Origin + this.ControlVector0; }
		}

		/// <summary>
		/// 2 つめの制御点を取得します。
		/// </summary>
		public Vector2 Control1
		{
			get { return this.Origin + this.ControlVector1; }
		}

		/// <summary>
		/// The point at t in [0, 1].
		/// </summary>
		internal Vector2 GetPoint(double t)
		{
			var s = 1d - t;
			return this.Origin + this.ControlVector0 * (3d * s * s * t) + this.ControlVector1 * (3d * s * t * t) + this.Vector * (t * t * t);
		}

		#region 範囲

		/// <summary>
		/// 曲線を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D Bounds
		{
			get
			{
				var result = CurveUtility2D.GetBounds(this.Start, this.End);

				// dB/dt / 3 = a t^2 + b t + c for each axis; its roots inside (0, 1) are the extremes.
				var p1 = this.ControlVector0;
				var p2 = this.ControlVector1;
				var p3 = this.Vector;
				var a = p1 * 3d - p2 * 3d + p3;
				var b = (p2 - p1 * 2d) * 2d;
				var c = p1;
				foreach (var roots in new[] { AlgebraicEquation.SolveEquation2ndDegree(a.X, b.X, c.X), AlgebraicEquation.SolveEquation2ndDegree(a.Y, b.Y, c.Y) })
				{
					if (roots == null)
					{
						continue;
					}

					foreach (var t in roots)
					{
						if (t > 0d && t < 1d)
						{
							result = Rect2D.Unite(result, this.GetPoint(t));
						}
					}
				}

				return result;
			}
		}

		/// <summary>
		/// 曲線を包む大まかな矩形 (始点、終点、制御点を包む矩形) を取得します。
		/// </summary>
		public Rect2D RoughBounds
		{
			get { return CurveUtility2D.GetBounds(this.Start, this.Control0, this.Control1, this.End); }
		}

		/// <summary>
		/// 指定した行列で変形した後の曲線を包む最小の矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedBounds(Matrix2D matrix)
		{
			var bezier = this;
			bezier.Transform(matrix);
			return bezier.Bounds;
		}

		/// <summary>
		/// 指定した行列で変形した後の曲線を包む大まかな矩形を取得します。
		/// </summary>
		public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
		{
			var bezier = this;
			bezier.Transform(matrix);
			return bezier.RoughBounds;
		}

		#endregion
		#region 判定

		/// <summary>
		/// 指定した点から曲線までの距離を取得します。
		/// </summary>
		public double GetDistance(Vector2 point)
		{
			var bezier = this;
			return CurveUtility2D.GetDistance(bezier.GetPoint, point, 0d, 1d, 32);
		}

		/// <summary>
		/// 指定した線分が曲線と交わるかどうかを取得します。
		/// </summary>
		public bool IntersectsWith(Line2D line)
		{
			var start = line.Start;
			var direction = line.End - start;
			var lengthSquared = direction.X * direction.X + direction.Y * direction.Y;
			if (lengthSquared == 0d)
			{
				return this.GetDistance(start) <= 1e-9 * System.Math.Max(1d, this.RoughBounds.Size.Length);
			}

			// The curve's signed distance from the line, times the line's length, is a cubic in t:
			// n . (B(t) - start) with n the line's normal.
			var normal = new Vector2(-direction.Y, direction.X);
			Func<Vector2, double> across = v => v.X * normal.X + v.Y * normal.Y;
			var p0 = across(this.Origin - start);
			var p1 = across(this.ControlVector0) + p0;
			var p2 = across(this.ControlVector1) + p0;
			var p3 = across(this.Vector) + p0;
			var roots = AlgebraicEquation.SolveEquation3rdDegree(
				-p0 + 3d * p1 - 3d * p2 + p3,
				3d * p0 - 6d * p1 + 3d * p2,
				-3d * p0 + 3d * p1,
				p0);
			foreach (var t in roots ?? new List<double>())
			{
				if (t < -1e-9 || t > 1d + 1e-9)
				{
					continue;
				}

				var d = this.GetPoint(t) - start;
				var s = (d.X * direction.X + d.Y * direction.Y) / lengthSquared;
				if (s >= -1e-9 && s <= 1d + 1e-9)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 曲線が指定した回転矩形に完全に含まれるかどうかを取得します。
		/// </summary>
		public bool IsContainedBy(RotatedRect2D rotatedRect)
		{
			var bezier = this;
			return CurveUtility2D.IsContainedBy(bezier.GetTransformedBounds, rotatedRect);
		}

		#endregion
		#region 分割と近似

		/// <summary>
		/// 曲線をパラメータ <paramref name="t"/> (0 から 1) の点で 2 つに分けます。
		/// </summary>
		public void DivideWith(double t, out Bezier2D first, out Bezier2D second)
		{
			// de Casteljau: the points between the control points at t, level by level.
			var p0 = this.Start;
			var p1 = this.Control0;
			var p2 = this.Control1;
			var p3 = this.End;
			var p01 = p0 + (p1 - p0) * t;
			var p12 = p1 + (p2 - p1) * t;
			var p23 = p2 + (p3 - p2) * t;
			var p012 = p01 + (p12 - p01) * t;
			var p123 = p12 + (p23 - p12) * t;
			var middle = p012 + (p123 - p012) * t;
			first = FromPoints(p0, p01, p012, middle);
			second = FromPoints(middle, p123, p23, p3);
		}

		/// <summary>
		/// パラメータを等分した点で曲線を近似した折れ線を取得します。
		/// </summary>
		/// <param name="divisionCount">辺の数。</param>
		public Polyline2D GetPseudoPolyline(int divisionCount)
		{
			var count = System.Math.Max(divisionCount, 1);
			var points = new Vector2[count + 1];
			for (int i = 0; i <= count; i++)
			{
				points[i] = this.GetPoint((double)i / count);
			}

			return new Polyline2D(points);
		}

		/// <summary>
		/// 曲線を表す WPF のジオメトリを作成します。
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

		internal void AddTo(StreamGeometryContext context)
		{
			context.BezierTo(this.Control0, this.Control1, this.End, true, false);
		}

		#endregion
		#region 変形

		/// <summary>
		/// 曲線を指定した行列で変形します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			this.Origin.TransformPoint(matrix);
			this.Vector.TransformVector(matrix);
			this.ControlVector0.TransformVector(matrix);
			this.ControlVector1.TransformVector(matrix);
		}

		#endregion
		#region 文字列との変換

		/// <summary>
		/// 「始点 終点ベクトル 制御ベクトル0 制御ベクトル1」(各 X Y) の形式の文字列を曲線に変換します。
		/// </summary>
		public static bool TryParse(string source, IFormatProvider provider, out Bezier2D value)
		{
			double[] numbers;
			if (!DoubleCollectionType.TryParse(source, provider, 8, out numbers))
			{
				value = default(Bezier2D);
				return false;
			}

			value = new Bezier2D(
				new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]),
				new Vector2(numbers[4], numbers[5]), new Vector2(numbers[6], numbers[7]));
			return true;
		}

		/// <summary>
		/// 「始点 終点ベクトル 制御ベクトル0 制御ベクトル1」(各 X Y) の形式の文字列を曲線に変換します。
		/// </summary>
		public static bool TryParse(string source, out Bezier2D value)
		{
			return TryParse(source, null, out value);
		}

		/// <summary>
		/// 曲線を「始点 終点ベクトル 制御ベクトル0 制御ベクトル1」(各 X Y) の形式の文字列で表します。
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// 曲線を「始点 終点ベクトル 制御ベクトル0 制御ベクトル1」(各 X Y) の形式の文字列で表します。
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			return DoubleCollectionType.ToString(format, provider, new[]
			{
				this.Origin.X, this.Origin.Y, this.Vector.X, this.Vector.Y,
				this.ControlVector0.X, this.ControlVector0.Y, this.ControlVector1.X, this.ControlVector1.Y,
			});
		}

		#endregion
	}
}
