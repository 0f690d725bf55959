using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Graphics.Gdi
{
	public class ConverterTests
	{
		[Fact]
		public void ArgbColorBecomesGdiColor()
		{
			var color = ColorConverter.ToGdiColor(0x80FF4000u);

			Assert.Equal(new[] { 128, 255, 64, 0 }, new int[] { color.A, color.R, color.G, color.B });
		}

		[Fact]
		public void ModelGeometryBecomesGdiValues()
		{
			var points = new[] { new Vector2(1.5, -2), new Vector2(3, 4) }.ToGdiPoint();
			Assert.Equal(new[] { 1.5f, -2f, 3f, 4f }, new[] { points[0].X, points[0].Y, points[1].X, points[1].Y });

			using (var matrix = new Matrix2D(1, 2, 3, 4, 5, 6).ToGdi())
			{
				Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, matrix.Elements);
			}

			var rect = new Rect2D(1, 2, 10, 20).ToGdi();
			Assert.Equal(new float[] { 1, 2, 10, 20 }, new[] { rect.X, rect.Y, rect.Width, rect.Height });
		}
	}
}
