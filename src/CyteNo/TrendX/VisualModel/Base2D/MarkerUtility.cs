namespace CyteNo.TrendX.VisualModel.Base2D
{
	using System.Windows;
	using System.Windows.Media;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// マーカーの形状と外接矩形を扱います。形状は原点を中心とする大きさ 1 のもので、描くときに大きさと角度を掛けます。
	/// </summary>
	public static class MarkerUtility
	{
		/// <summary>
		/// 大きさ 1 のマーカーがどれも収まる正方形の幅です。三角形の頂点が中心から 2/3 離れるので、その 2 倍です。
		/// </summary>
		private const double RoughBoundsScale = 4.0d / 3.0d;

		/// <summary>
		/// 指定した点に指定した大きさで描かれるマーカーの大まかな外接矩形を取得します。
		/// </summary>
		/// <param name="type">マーカーの種類。</param>
		/// <param name="point">マーカーの位置。</param>
		/// <param name="size">マーカーの大きさ。負の値は符号を除いて扱います。</param>
		/// <returns>どの角度でもマーカーが収まる矩形。</returns>
		public static Rect2D GetRoughBounds(MarkerType type, Vector2 point, double size)
		{
			if (size < 0.0d)
				size = -size;
			var length = size * RoughBoundsScale;
			return Rect2D.FromCenterSize(point, new Vector2(length, length));
		}

		/// <summary>
		/// 大きさ 1 のマーカーの形状を取得します。凍結済みで、どのスレッドからも使えます。
		/// </summary>
		/// <param name="type">マーカーの種類。</param>
		/// <returns>マーカーの形状。種類にない値の場合は null。</returns>
		public static Geometry GetGeometry(MarkerType type)
		{
			return Shapes.Get(type);
		}

		/// <summary>
		/// 形状の表です。外接矩形だけを求めるときに WPF の型を読み込まないよう、初めて形状が要るときに作ります。
		/// </summary>
		private static class Shapes
		{
			private const double D = 0.5d;

			private const double Sqrt3 = 1.7320508075688772;

			/// <summary><see cref="MarkerType"/> の値の順です。</summary>
			private static readonly Geometry[] Items =
			{
				Freeze(new RectangleGeometry(new Rect(-D, -D, 2 * D, 2 * D))),
				Lines(new Point(-D, 0.0d), new Point(D, 0.0d), new Point(0.0d, -D), new Point(0.0d, D)),
				Lines(new Point(-D / RealType.Sqrt2, -D / RealType.Sqrt2), new Point(D / RealType.Sqrt2, D / RealType.Sqrt2),
					new Point(D / RealType.Sqrt2, -D / RealType.Sqrt2), new Point(-D / RealType.Sqrt2, D / RealType.Sqrt2)),
				Lines(new Point(-D * Sqrt3 / 2.0d, -D / 2.0d), new Point(D * Sqrt3 / 2.0d, D / 2.0d),
					new Point(0.0d, -D), new Point(0.0d, D),
					new Point(D * Sqrt3 / 2.0d, -D / 2.0d), new Point(-D * Sqrt3 / 2.0d, D / 2.0d)),
				Freeze(new EllipseGeometry(new Rect(-D, -D, 2 * D, 2 * D))),
				Triangle(),
				Freeze(new RectangleGeometry(new Rect(-D, -D, 2 * D, 2 * D))),
			};

			public static Geometry Get(MarkerType type)
			{
				var index = (int)type;
				return index < Items.Length ? Items[index] : null;
			}

			private static Geometry Freeze(Geometry geometry)
			{
				geometry.Freeze();
				return geometry;
			}

			/// <summary>点の組ごとに一本の線分を持つ形状を作ります。</summary>
			private static Geometry Lines(params Point[] points)
			{
				var group = new GeometryGroup();
				for (int i = 0; i + 1 < points.Length; i += 2)
					group.Children.Add(new LineGeometry(points[i], points[i + 1]));
				return Freeze(group);
			}

			/// <summary>重心が原点の正三角形（頂点は y = 2/3、底辺は y = -1/3）を作ります。</summary>
			private static Geometry Triangle()
			{
				var geometry = new StreamGeometry();
				using (var context = geometry.Open())
				{
					context.BeginFigure(new Point(0.0d, 2.0d / 3.0d), false, true);
					context.LineTo(new Point(-1.0d / Sqrt3, -1.0d / 3.0d), true, false);
					context.LineTo(new Point(1.0d / Sqrt3, -1.0d / 3.0d), true, false);
				}
				return Freeze(geometry);
			}
		}
	}
}
