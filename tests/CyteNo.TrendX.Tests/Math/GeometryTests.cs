using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry
{
	using Math = System.Math;

	public class GeometryTests
	{
		[Fact]
		public void AnglesAreRegulatedParsedInDegreesAndComparedWithTolerance()
		{
			Assert.Equal(1.5 * Math.PI, AngleType.Regulate(-Math.PI / 2), 12);
			Assert.Equal(-1.5 * Math.PI, AngleType.Regulate(-3.5 * Math.PI, true), 12);
			Assert.True(AngleType.IsTinyDirection(2 * Math.PI - AngleType.TinyValue / 2));

			double angle;
			Assert.True(AngleType.TryParse("90", out angle));
			Assert.Equal(Math.PI / 2, angle, 12);
			Assert.False(AngleType.TryParse("right", out angle));
			Assert.Equal(Math.PI / 2, angle, 12);

			IEqualityComparer<double> comparer = new ObviousAngleEqualityComparer();
			Assert.True(comparer.Equals(1d, 1d + AngleType.TinyValue / 2));
			Assert.False(comparer.Equals(1d, 1.001));
			Assert.Throws<NotSupportedException>(() => comparer.GetHashCode(1d));
		}

		[Fact]
		public void MatrixProductAppliesTheLeftOperandFirst()
		{
			var matrix = Matrix2D.Scaling(2) * Matrix2D.Translation(10, 0);
			var point = Vector2.TransformPoint(new Vector2(1, 0), matrix);
			Assert.Equal(new Vector2(12, 0), point);

			matrix.Invert();
			Assert.Equal(new Vector2(1, 0), Vector2.TransformPoint(point, matrix));

			var pair = (MatrixPair4)MatrixPair2D.FromLocalToWorld(Matrix2D.RotationAt(Math.PI / 2, new Vector2(1, 1)))
				* MatrixPair4.FromLocalToWorld(Matrix4.Translation(0, 0, 5));
			var world = Vector3.TransformPoint(new Vector3(2, 1, 0), pair.LocalToWorld);
			Assert.Equal(new Vector3(1, 2, 5), new Vector3(Math.Round(world.X, 9), Math.Round(world.Y, 9), world.Z));
			var local = Vector3.TransformPoint(world, pair.WorldToLocal);
			Assert.Equal(2d, local.X, 9);
			Assert.Equal(0d, local.Z, 9);

			var singular = new Matrix2D(1, 2, 2, 4, 5, 5);
			singular.Invert();
			Assert.True(singular.IsIdentity);
		}

		[Fact]
		public void LineIsClippedToARectangle()
		{
			var rect = new Rect2D(0, 0, 10, 10);
			var crossing = Line2D.Clip(Line2D.FromStartEnd(new Vector2(-5, 5), new Vector2(5, 5)), rect);
			Assert.True(crossing.EndRemains);
			Assert.False(crossing.StartRemains);
			Assert.False(crossing.AllRemains);
			var piece = crossing.Remains.Single();
			Assert.Equal(new Vector2(0, 5), piece.Start);
			Assert.Equal(new Vector2(5, 5), piece.End);

			Assert.Empty(Line2D.Clip(new Line2D(20, 0, 0, 10), rect).Remains);
			Assert.True(Line2D.Clip(new Line2D(1, 1, 2, 2), rect).AllRemains);
			Assert.Empty(Line2D.Clip(new Line2D(1, 1, 2, 2), Rect2D.Empty).Remains);
		}

		[Fact]
		public void PolygonContainsAreaCenterAndConvexity()
		{
			var square = new Polygon2D(0, 0, 4, 0, 4, 4, 0, 4);
			Assert.True(square.Contains(new Vector2(1, 1)));
			Assert.True(square.Contains(new Vector2(4, 2)));
			Assert.False(square.Contains(new Vector2(5, 1)));
			Assert.Equal(16d, square.Area);
			Assert.Equal(new Vector2(2, 2), square.Center);
			Assert.True(square.IsConvex());
			Assert.Equal(4, square.EdgesCount);

			var notch = new Polygon2D(0, 0, 4, 0, 4, 4, 2, 1, 0, 4);
			Assert.False(notch.IsConvex());
			Assert.False(notch.Contains(new Vector2(2, 3)));
			Assert.False(new Polygon2D().Contains(Vector2.Zero));
			Assert.True(new Polygon2D().IsConvex());
		}

		[Fact]
		public void PolygonTextRoundTripsAndTransformCopies()
		{
			var square = new Polygon2D(0, 0, 4, 0, 4, 4, 0, 4);
			var parsed = Polygon2D.Parse(square.ToString());
			Assert.Equal(square.Points, parsed.Points);
			Polygon2D empty;
			Assert.False(Polygon2D.TryParse("1 x", out empty));
			Assert.True(empty.IsEmpty);
			Assert.False(Polygon2D.TryParse("1 2 3", out empty));

			var moved = Polygon2D.Transform(square, Matrix2D.Translation(1, 2));
			Assert.Equal(new Vector2(0, 0), square.Points[0]);
			Assert.Equal(new Rect2D(1, 2, 4, 4), moved.Bounds);
			Assert.Equal(new Rect2D(0, 0, 4, 4), square.GetTransformedBounds(Matrix2D.Identity));
		}

		[Fact]
		public void PolylineEdgesBoundsAndContainment()
		{
			var polyline = new Polyline2D(0, 0, 3, 0, 3, 4);
			Assert.Equal(2, polyline.EdgesCount);
			Assert.Equal(new[] { 3d, 4d }, polyline.Edges.Select(edge => edge.Vector.Length).ToArray());
			Assert.Equal(new Rect2D(0, 0, 3, 4), polyline.Bounds);
			Assert.True(polyline.IsContainedBy(new Rect2D(-1, -1, 5, 6)));
			Assert.False(polyline.IsContainedBy(new Rect2D(1, -1, 5, 6)));

			// A square turned by 45 degrees about (0,0) holds the polyline only when it is big enough.
			Assert.True(polyline.IsContainedBy(new RotatedRect2D(0, 0, 10, 10, Math.PI / 4).Transformed(new Vector2(2, -5))));
			Assert.False(polyline.IsContainedBy(new RotatedRect2D(0, 0, 10, 10, Math.PI / 4)));

			Assert.Throws<ArgumentException>(() => new Polyline2D(1d, 2d, 3d));
			Assert.Equal(0, new Polyline2D().EdgesCount);
			Assert.True(new Polyline2D().Bounds.IsEmpty);
			Polyline2D parsed;
			Assert.False(Polyline2D.TryParse("1 2 3", out parsed));
		}
	}

	internal static class RotatedRectTestExtensions
	{
		public static RotatedRect2D Transformed(this RotatedRect2D rect, Vector2 offset)
		{
			rect.Origin += offset;
			return rect;
		}
	}
}
