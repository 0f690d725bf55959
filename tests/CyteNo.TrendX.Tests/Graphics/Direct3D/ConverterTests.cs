using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry;
using Xunit;

namespace CyteNo.TrendX.Tests.Graphics.Direct3D
{
	public class ConverterTests
	{
		[Fact]
		public void ArgbColorBecomesChannelsFromZeroToOne()
		{
			var color = ColorConverter.ToDirect3DColor(0x80FF4000u);

			Assert.Equal(new[] { 1f, 64f / 255f, 0f, 128f / 255f }, new[] { color.R, color.G, color.B, color.A });
		}

		[Fact]
		public void ModelGeometryBecomesDeviceValues()
		{
			var point = GeometryConverter.ToDirect3D(new CyteNo.TrendX.Math.Geometry.Vector4(1.5, -2, 3, 4));
			Assert.Equal(new[] { 1.5f, -2f, 3f, 4f }, new[] { point.X, point.Y, point.Z, point.W });

			// A 2D matrix's translation row moves to the fourth row; z and w pass through.
			var matrix = GeometryConverter.ToDirect3D(new Matrix2D(1, 2, 3, 4, 5, 6));
			Assert.Equal(
				new float[] { 1, 2, 0, 0, 3, 4, 0, 0, 0, 0, 1, 0, 5, 6, 0, 1 },
				new[] { matrix.M11, matrix.M12, matrix.M13, matrix.M14, matrix.M21, matrix.M22, matrix.M23, matrix.M24, matrix.M31, matrix.M32, matrix.M33, matrix.M34, matrix.M41, matrix.M42, matrix.M43, matrix.M44 });

			var translation = GeometryConverter.ToDirect3D(Matrix4.Translation(7, 8, 9));
			Assert.Equal(new[] { 7f, 8f, 9f, 1f }, new[] { translation.M41, translation.M42, translation.M43, translation.M44 });
		}
	}
}
