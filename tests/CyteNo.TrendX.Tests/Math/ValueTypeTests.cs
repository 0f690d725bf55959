using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry
{
	using Math = System.Math;

	public class ValueTypeTests
	{
		private static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length < 1e-9, expected + " != " + actual);
		}

		[Fact]
		public void VectorsRotateTransformAndRoundTripAsText()
		{
			var v = Vector2.PolarVector(2, Math.PI / 2);
			Assert.Equal(Math.PI / 2, v.Angle, 12);
			v.RotateAt(Math.PI / 2, new Vector2(0, 1));
			Assert.Equal(-1d, v.X, 12);
			Assert.Equal(1d, v.Y, 12);
			Assert.Equal(-2d, Vector2.CrossProduct(Vector2.UnitY, new Vector2(2, 5)).Z);

			var zero = Vector2.Zero;
			zero.Normalize();
			Assert.True(zero.IsZero);

			Vector2 parsed;
			Assert.True(Vector2.TryParse(new Vector2(1.5, -0.1).ToString(), out parsed));
			Assert.Equal(new Vector2(1.5, -0.1), parsed);
			Assert.False(Vector2.TryParse("1,2,3", out parsed));
			Assert.Equal(Vector2.Zero, parsed);

			double length, yaw, pitch;
			new Vector3(0, 3, 4).GetSphericalPolarVector(out length, out yaw, out pitch);
			Assert.Equal(5d, length, 12);
			Assert.Equal(Math.PI / 2, yaw, 12);
			Assert.Equal(Math.Atan2(4, 3), pitch, 12);

			var p = new Vector3(1, 0, 0);
			p.RotateAt(Vector3.UnitZ, Math.PI / 2, new Vector3(1, 1, 0));
			Near(new Vector3(2, 1, 0), p);
			Near(new Vector3(0.5, 0.5, 0.5), Vector3.CatmullRom(Vector3.Zero, Vector3.Zero, Vector3.One, Vector3.One, 0.5));
		}

		[Fact]
		public void Matrix4MultipliesInOrderAndInverts()
		{
			var m = Matrix4.Scaling(2, 2, 2) * Matrix4.RotationZ(Math.PI / 2) * Matrix4.Translation(1, 2, 3);
			var point = Vector3.TransformPoint(new Vector3(1, 0, 0), m);
			Near(new Vector3(1, 4, 3), point);
			Near(new Vector3(0, 2, 0), Vector3.TransformVector(Vector3.UnitX, m));

			var inverse = m;
			inverse.Invert();
			Near(new Vector3(1, 0, 0), Vector3.TransformPoint(point, inverse));

			var singular = Matrix4.Scaling(1, 0, 1);
			singular.Invert();
			Assert.True(singular.IsIdentity);

			Matrix4 parsed;
			Assert.True(Matrix4.TryParse(m.ToString(), out parsed));
			Assert.Equal(m, parsed);
			Assert.False(Matrix4.TryParse("1 2 3", out parsed));
			Assert.True(parsed.IsIdentity);

			// The 2D matrix keeps its meaning on the XY plane and leaves Z alone.
			var fromPlane = (Matrix4)Matrix2D.Translation(5, 6);
			Near(new Vector3(5, 6, 7), Vector3.TransformPoint(new Vector3(0, 0, 7), fromPlane));
		}

		[Fact]
		public void RotationsAndCameraMatrices()
		{
			Near(new Vector3(0, 0, 1), Vector3.TransformPoint(Vector3.UnitY, Matrix4.RotationX(Math.PI / 2)));
			Near(new Vector3(0, 0, -1), Vector3.TransformPoint(Vector3.UnitX, Matrix4.RotationY(Math.PI / 2)));
			var quarter = Quaternion.Rotation(Vector3.UnitZ, Math.PI / 2);
			Near(new Vector3(0, 1, 0), Vector3.TransformPoint(Vector3.UnitX, Matrix4.Rotation(quarter)));
			Near(new Vector3(1, 0, 0), Vector3.TransformPoint(Vector3.UnitX, Matrix4.Rotation(quarter) * Matrix4.Rotation(-quarter)));
			var eighth = Quaternion.Slerp(new Quaternion(0, 0, 0, 1), quarter, 0.5);
			Near(new Vector3(Math.Sqrt(0.5), Math.Sqrt(0.5), 0), Vector3.TransformPoint(Vector3.UnitX, Matrix4.Rotation(eighth)));

			// At yaw 0 and pitch 0 the camera looks along +X with +Z up; view space looks down -Z.
			var view = Matrix4.Look(new Vector3(1, 0, 0), 0, 0);
			Near(new Vector3(0, 0, -4), Vector3.TransformPoint(new Vector3(5, 0, 0), view));
			Near(new Vector3(0, 1, 0), Vector3.TransformPoint(new Vector3(1, 0, 1), view));
			Near(new Vector3(-1, 0, 0), Vector3.TransformPoint(new Vector3(1, 1, 0), view));

			var projection = Matrix4.PerspectiveProjection(Math.PI / 2, 1, 1, 100);
			Assert.Equal(0d, Vector3.TransformPoint(new Vector3(0, 0, -1), projection).Z, 12);
			Assert.Equal(1d, Vector3.TransformPoint(new Vector3(0, 0, -100), projection).Z, 12);
			Assert.Equal(1d, Vector3.TransformPoint(new Vector3(0, 10, -10), projection).Y, 12);
			var orthogonal = Matrix4.OrthogonalProjection(new Vector2(4, 2), 0, 10);
			Near(new Vector3(1, -1, 0.5), Vector3.TransformPoint(new Vector3(2, -1, -5), orthogonal));
		}

		[Fact]
		public void NumberTextHelpers()
		{
			double[] values;
			Assert.True(DoubleCollectionType.TryParse("1,2 3\t4", null, out values));
			Assert.Equal(new[] { 1d, 2d, 3d, 4d }, values);
			Assert.False(DoubleCollectionType.TryParse("1,2", null, 3, out values));
			Assert.Null(values);
			Assert.Equal("0.1,2", DoubleCollectionType.ToString(new[] { 0.1, 2d }));

			double kept = 7;
			Assert.False(DoubleType.TryParse("x", ref kept));
			Assert.Equal(7d, kept);
			Assert.True(DoubleType.TryParse("2.5", ref kept));
			Assert.Equal(2.5, kept);
			Assert.Equal(3d, DoubleType.Round(2.5));
			Assert.Equal(-3d, DoubleType.Round(-2.5));

			int[] pair;
			Assert.True(Int32CollectionType.TryParse(Int32CollectionType.ToString(new[] { 3, -4 }), 2, out pair));
			Assert.Equal(new[] { 3, -4 }, pair);
			uint[] indices = { 9 };
			Assert.False(UInt32CollectionType.TryParse("1 -2", null, ref indices));
			Assert.Equal(new uint[] { 9 }, indices);
		}
	}
}
