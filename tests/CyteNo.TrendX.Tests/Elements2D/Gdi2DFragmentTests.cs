using System.Drawing;
using System.Drawing.Imaging;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The standard elements' GDI fragments (037) drawn by the GDI device's fragment context into a
	/// System.Drawing bitmap. A pen's colour is a WPF colour, which Mono lacks, so the fragments here
	/// draw with a brush alone.
	/// </summary>
	public class Gdi2DFragmentTests
	{
		private const int White = unchecked((int)0xFFFFFFFF);
		private const int Blue = unchecked((int)0xFF0000FF);

		private sealed class BlueBrushFragment : ElementBrushFragmentGdi2D
		{
			public BlueBrushFragment() : base(0)
			{
			}

			public override ElementBrushGdi2D CreateBrush(ElementDrawFragmentContextGdi2D context, Vector2 elementPosition, Vector2? translation)
			{
				return new ElementBrushGdi2D(this, 0xFF0000FFu);
			}
		}

		private static Bitmap Draw(ElementDrawFragmentGdi2D fragment)
		{
			var bitmap = new Bitmap(60, 40, PixelFormat.Format32bppArgb);
			using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.White);
				using (var context = new DumbElementDrawFragmentContextGdi2D(new RenderQualityGdi2D { TotalQuality = TotalRenderQualityGdi2D.HighSpeed }, graphics, 1, bitmap.Width, bitmap.Height, 1, 1, false))
				{
					context.BeginRender(new DeviceRenderContext());
					fragment.Draw(context);
					context.EndRender();
				}
			}
			return bitmap;
		}

		[Fact]
		public void AreasAreFilledWhereTheirGeometriesLieAfterTheirMatrices()
		{
			var brush = new BlueBrushFragment();
			using (var polygon = Draw(new PolygonElementDrawFragmentGdi2D(brush, null, Matrix2D.Translation(0, 15), new Polygon2D(5, 0, 25, 0, 25, 20))))
			{
				// The triangle is moved down by its matrix: below its diagonal it is filled, above it not.
				Assert.Equal(Blue, polygon.GetPixel(20, 25).ToArgb());
				Assert.Equal(White, polygon.GetPixel(10, 30).ToArgb());
				Assert.Equal(White, polygon.GetPixel(20, 5).ToArgb());
			}
			using (var rect = Draw(new RectElementDrawFragmentGdi2D(brush, null, null, new Rect2D(30, 10, 20, 10))))
			{
				Assert.Equal(Blue, rect.GetPixel(40, 15).ToArgb());
				Assert.Equal(White, rect.GetPixel(40, 25).ToArgb());
			}
			using (var circle = Draw(new CircleElementDrawFragmentGdi2D(brush, null, null, new Circle2D(20, 20, 10))))
			{
				Assert.Equal(Blue, circle.GetPixel(20, 20).ToArgb());
				Assert.Equal(White, circle.GetPixel(12, 12).ToArgb());
			}
			using (var turned = Draw(new RotatedRectElementDrawFragmentGdi2D(brush, null, null, new RotatedRect2D(new Vector2(30, 5), new Vector2(20, 10), AngleType.Pi / 2))))
			{
				// Turned a quarter: it reaches left of its origin and up along its length.
				Assert.Equal(Blue, turned.GetPixel(25, 15).ToArgb());
				Assert.Equal(White, turned.GetPixel(35, 15).ToArgb());
			}
		}

		[Fact]
		public void AreasWithAMatrixLandInTheSamePlaceOnEveryDraw()
		{
			var brush = new BlueBrushFragment();
			// A 15 by 15 square of straight Bézier edges, moved down by its matrix.
			var bezierArea = new PolyBezierAreaElementDrawFragmentGdi2D(brush, null, Matrix2D.Translation(0, 15), new PolyBezierArea2D(
				new Vector2(5, 0), new Vector2(10, 0), new Vector2(15, 0), new Vector2(20, 0), new Vector2(20, 5), new Vector2(20, 10),
				new Vector2(20, 15), new Vector2(15, 15), new Vector2(10, 15), new Vector2(5, 15), new Vector2(5, 10), new Vector2(5, 5)));
			Draw(bezierArea).Dispose();
			using (var again = Draw(bezierArea))
			{
				Assert.Equal(Blue, again.GetPixel(12, 22).ToArgb());
				Assert.Equal(White, again.GetPixel(12, 37).ToArgb());
			}

			// A 20 by 15 frame with a 5 by 5 hole, moved down the same way.
			var holedArea = new HoledPolyCurveAreaElementDrawFragmentGdi2D(brush, null, null, Matrix2D.Translation(0, 15), new HoledPolyCurveArea2D(
				Loop(30, 0, 50, 0, 50, 15, 30, 15), Loop(35, 5, 40, 5, 40, 10, 35, 10)));
			Draw(holedArea).Dispose();
			using (var again = Draw(holedArea))
			{
				Assert.Equal(Blue, again.GetPixel(45, 22).ToArgb());
				Assert.Equal(White, again.GetPixel(37, 22).ToArgb());
				Assert.Equal(White, again.GetPixel(45, 37).ToArgb());
			}

			// A 20 by 10 area of straight poly-curve edges, moved down the same way.
			var curveArea = new PolyCurveAreaElementDrawFragmentGdi2D(brush, null, Matrix2D.Translation(0, 15), Loop(5, 0, 25, 0, 25, 10, 5, 10));
			Draw(curveArea).Dispose();
			using (var again = Draw(curveArea))
			{
				Assert.Equal(Blue, again.GetPixel(15, 20).ToArgb());
				Assert.Equal(White, again.GetPixel(15, 35).ToArgb());
			}

			// A triangle, moved down the same way.
			var polygon = new PolygonElementDrawFragmentGdi2D(brush, null, Matrix2D.Translation(0, 15), new Polygon2D(5, 0, 25, 0, 25, 20));
			Draw(polygon).Dispose();
			using (var again = Draw(polygon))
			{
				Assert.Equal(Blue, again.GetPixel(20, 25).ToArgb());
			}
		}

		private static PolyCurveArea2D Loop(params double[] xy)
		{
			var points = new PolyCurvePoint2D[xy.Length / 2];
			for (int i = 0; i < points.Length; i++)
				points[i] = new PolyCurvePoint2D { Position = new Vector2(xy[2 * i], xy[2 * i + 1]), Type = PolyCurvePointType2D.Line };
			return new PolyCurveArea2D(points);
		}
	}
}
