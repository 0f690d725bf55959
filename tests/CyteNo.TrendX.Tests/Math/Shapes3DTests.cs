using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry
{
	public class Shapes3DTests
	{
		[Fact]
		public void CuboidBoundsFacesAndConversions()
		{
			var rect = new Rect3D(0, 1, 2, 3, 4, 5);
			Assert.Equal(3d, rect.Right);
			Assert.Equal(1d, rect.Front);
			Assert.Equal(5d, rect.Back);
			Assert.Equal(7d, rect.Top);
			Assert.Equal(8, rect.Points.Distinct().Count());

			var turned = rect.GetTransformedBounds(Matrix4.Scaling(-1, 1, 1));
			Assert.Equal(new Vector3(-3, 1, 2), turned.Origin);
			Assert.Equal(rect.Size, turned.Size);

			Assert.True(Rect3D.Unite(Rect3D.Empty, Rect3D.Empty).IsEmpty);
			Rect3D flat = new Rect2D(1, 2, 3, 4);
			Assert.Equal(0d, flat.Size.Z);
			Assert.Equal(new Rect2D(1, 2, 3, 4), (Rect2D)flat);
			Assert.True(((Rect2D)Rect3D.Empty).IsEmpty);

			var inflated = rect;
			inflated.Inflate(1);
			Assert.Equal(new Vector3(-1, 0, 1), inflated.Origin);
		}

		[Fact]
		public void PlaneGivesSignedDistances()
		{
			var plane = Plane3D.FromPointNormal(new Vector3(0, 0, 2), new Vector3(0, 0, 4));
			Assert.Equal(Vector3.UnitZ, plane.Normal);
			Assert.Equal(3d, plane.DotProductPoint(new Vector3(7, 7, 5)));
			Assert.Equal(-2d, plane.DotProductPoint(Vector3.Zero));
		}

		[Fact]
		public void LinesAndPolylinesBoundTransformCloneAndParse()
		{
			var lines = new Lines3D(new[] { Vector3.Zero, new Vector3(1, 2, 3), new Vector3(9, 9, 9) }, new uint[] { 0, 1 });
			Assert.Equal(new Rect3D(0, 0, 0, 1, 2, 3), lines.Bounds);
			Assert.Equal(new Vector3(1, 2, 3), lines.Edges.Single().Vector);

			var copy = lines.Clone();
			copy.Transform(Matrix4.Translation(1, 0, 0));
			Assert.Equal(Vector3.Zero, lines.Points[0]);
			Assert.Equal(new Vector3(1, 0, 0), copy.Points[0]);

			Lines3D parsed;
			Assert.True(Lines3D.TryParse(lines.ToString(), out parsed));
			Assert.Equal(lines.Points, parsed.Points);
			Assert.Equal(lines.Indices, parsed.Indices);
			Assert.False(Lines3D.TryParse("0,0,0/0,1", out parsed));
			Assert.True(new Lines3D().Bounds.IsEmpty);

			var polyline = new Polyline3D(Vector3.Zero, new Vector3(2, -1, 1));
			Assert.Equal(new Rect3D(0, -1, 0, 2, 1, 1), polyline.Bounds);
			Polyline3D parsedPolyline;
			Assert.True(Polyline3D.TryParse(polyline.ToString(), out parsedPolyline));
			Assert.Equal(polyline.Points, parsedPolyline.Points);
			Assert.False(Polyline3D.TryParse("1,2", out parsedPolyline));
		}

		[Fact]
		public void CoordinateSystem3DScalesThenMoves()
		{
			var system = new CoordinateSystem3D(new Vector3(1, 2, 3), new Vector3(2, 2, 2));
			var world = Vector3.TransformPoint(Vector3.One, system.LocalToWorldMatrix);
			Assert.Equal(new Vector3(3, 4, 5), world);
			Assert.Equal(Vector3.One, Vector3.TransformPoint(world, system.WorldToLocalMatrix));
			CoordinateSystem3D parsed;
			Assert.True(CoordinateSystem3D.TryParse(system.ToString(), out parsed));
			Assert.Equal(system.Origin, parsed.Origin);
			Assert.False(CoordinateSystem3D.TryParse("1", out parsed));
			Assert.Equal(Vector3.One, parsed.Scaling);
		}

		[Fact]
		public void TriangleProbeFiltersFacesAndMisses()
		{
			// Counter-clockwise seen from +Z, so the front faces up.
			var triangle = new Triangle3D(Vector3.Zero, Vector3.UnitX, Vector3.UnitY);
			var down = new Line3D(new Vector3(0.2, 0.2, 1), new Vector3(0, 0, -1));
			Assert.Equal(new Vector3(0.2, 0.2, 0), triangle.Probe(down, true, false).Value);
			Assert.Null(triangle.Probe(down, false, true));
			Assert.Null(triangle.Probe(new Line3D(new Vector3(0.2, 0.2, 1), new Vector3(0, 0, 1)), true, true));
			Assert.False(triangle.Contains(new Vector3(0.8, 0.8, 0)));
			Assert.Null(triangle.Probe(new Vector3(0.8, 0.8, 1), new Vector3(0, 0, -1)));
			Assert.Equal(0.5, triangle.Probe(new Vector3(0.1, 0.1, 1), new Vector3(0, 0, -2)).Value, 12);
		}
	}
}
