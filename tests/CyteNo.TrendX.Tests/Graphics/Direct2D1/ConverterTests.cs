using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Graphics.Direct2D1
{
	public class ConverterTests
	{
		[Fact]
		public void ArgbColorBecomesChannelsFromZeroToOne()
		{
			var color = 0x80FF4000u.ToDirect2DColor();

			Assert.Equal(1f, color.Red);
			Assert.Equal(64f / 255f, color.Green);
			Assert.Equal(0f, color.Blue);
			Assert.Equal(128f / 255f, color.Alpha);
		}

		[Fact]
		public void ModelGeometryBecomesDirect2DValues()
		{
			var point = new Vector2(1.5, -2).ToDirect2D();
			Assert.Equal(1.5f, point.X);
			Assert.Equal(-2f, point.Y);

			var size = new Vector2(3, 4).ToDirect2DSize();
			Assert.Equal(3f, size.Width);
			Assert.Equal(4f, size.Height);

			var matrix = new Matrix2D(1, 2, 3, 4, 5, 6).ToDirect2D();
			Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, new[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32 });

			// The model's y axis points up, so its bottom edge becomes the device rectangle's top.
			var rect = new Rect2D(1, 2, 10, 20).ToDirect2D();
			Assert.Equal(new float[] { 1, 2, 11, 22 }, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });
		}
	}
}
