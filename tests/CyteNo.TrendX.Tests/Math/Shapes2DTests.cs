using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry
{
	using Math = System.Math;

	public class Shapes2DTests
	{
		private static void Near(Vector2 expected, Vector2 actual)
		{
			Assert.True((expected - actual).Length < 1e-9, expected + " != " + actual);
		}

		[Fact]
		public void RectUnitesInflatesIntersectsAndContains()
		{
			var rect = Rect2D.Unite(Rect2D.Empty, new Vector2(1, 2));
			Assert.False(rect.IsEmpty);
			Assert.Equal(Vector2.Zero, rect.Size);
			rect = Rect2D.Unite(rect, new Rect2D(-1, 0, 1, 1));
			Assert.Equal(new Rect2D(-1, 0, 2, 2), rect);
			Assert.Equal(rect, Rect2D.Unite(rect, Rect2D.Empty));

			rect.Inflate(new Vector2(1, 0.5));
			Assert.Equal(new Rect2D(-2, -0.5, 4, 3), rect);
			Assert.True(rect.Contains(new Vector2(2, 2.5)));
			Assert.False(rect.Contains(new Vector2(2.1, 0)));
			Assert.True(rect.IntersectsWith(new Rect2D(2, 2.5, 1, 1)));
			Assert.True(Rect2D.Intersect(rect, new Rect2D(5, 5, 1, 1)).IsEmpty);
			Assert.Equal(new Rect2D(1, 1, 1, 1.5), Rect2D.Intersect(rect, new Rect2D(1, 1, 5, 5)));

			var negative = new Rect2D(3, 3, -2, -1);
			negative.Regulate();
			Assert.Equal(new Rect2D(1, 2, 2, 1), negative);
			Assert.Equal(new Vector2(-1, 2), new Rect2D(-1, 0, 2, 2).TopLeft);

			Rect2D parsed;
			Assert.True(Rect2D.TryParse(rect.ToString(), out parsed));
			Assert.Equal(rect, parsed);
		}

		[Fact]
		public void RectTransformsIntoTheSimplestShape()
		{
			var rect = new Rect2D(0, 0, 2, 1);
			Rect2D r;
			RotatedRect2D rr;
			Polygon2D polygon;

			Assert.Equal(0, Rect2D.TransformSuitably(rect, Matrix2D.Scaling(2, 3) * Matrix2D.Translation(1, 1), out r, out rr, out polygon));
			Assert.Equal(new Rect2D(1, 1, 4, 3), r);
			Assert.Equal(0, Rect2D.TransformSuitably(rect, Matrix2D.Rotation(Math.PI / 2), out r, out rr, out polygon));
			Assert.Equal(new Rect2D(-1, 0, 1, 2), new Rect2D(Math.Round(r.Origin.X, 9), Math.Round(r.Origin.Y, 9), Math.Round(r.Size.X, 9), Math.Round(r.Size.Y, 9)));

			Assert.Equal(1, Rect2D.TransformSuitably(rect, Matrix2D.Rotation(Math.PI / 6), out r, out rr, out polygon));
			Assert.Equal(Math.PI / 6, rr.Angle, 12);
			Near(new Vector2(2, 1), rr.Size);

			var shear = new Matrix2D(1, 0, 1, 1, 0, 0);
			Assert.Equal(2, Rect2D.TransformSuitably(rect, shear, out r, out rr, out polygon));
			Near(new Vector2(3, 1), polygon.Points[2]);
			Assert.Equal(new Rect2D(0, 0, 3, 1), rect.GetTransformedBounds(shear));
		}

		[Fact]
		public void RotatedRectCornersContainmentAndParsing()
		{
			var rr = new RotatedRect2D(1, 1, 2, 1, Math.PI / 2);
			var points = rr.Points;
			Near(new Vector2(1, 3), points[1]);
			Near(new Vector2(0, 3), points[2]);
			Near(new Vector2(0.5, 2), rr.Center);
			Assert.True(rr.Contains(new Vector2(0.5, 2.9)));
			Assert.False(rr.Contains(new Vector2(1.5, 2)));
			Assert.Equal(new Rect2D(0, 1, 1, 2), new Rect2D(Math.Round(rr.Bounds.Origin.X, 9), rr.Bounds.Origin.Y, Math.Round(rr.Bounds.Size.X, 9), rr.Bounds.Size.Y));

			var frame = new RotatedRect2D(1, 0, 4, 4, Math.PI / 4);
			Assert.True(new Rect2D(0.5, 1, 1, 1).IsContainedBy(frame));
			Assert.False(new Rect2D(0, 0, 1, 1).IsContainedBy(frame));
			Assert.True(RotatedRect2D.FromCenterSizeAngle(frame.Center, new Vector2(2, 2), 0.3).IsContainedBy(frame));
			Assert.False(new RotatedRect2D(1, -1, 1, 1, 0.2).IsContainedBy(frame));

			var fromPoints = RotatedRect2D.FromPointsAngle(new Vector2(0, 3), new Vector2(1, 1), Math.PI / 2);
			Assert.True(fromPoints.Size.X > 0 && fromPoints.Size.Y > 0);
			Near(rr.Center, fromPoints.Center);

			var centred = RotatedRect2D.FromCenterSizeAngle(new Vector2(5, 5), new Vector2(2, 2), Math.PI / 4);
			Near(new Vector2(5, 5), centred.Center);
			centred.Inflate(1);
			Near(new Vector2(5, 5), centred.Center);
			Near(new Vector2(4, 4), centred.Size);

			RotatedRect2D parsed;
			Assert.True(RotatedRect2D.TryParse(rr.ToString(), out parsed));
			Assert.Equal(rr.Angle, parsed.Angle, 12);
			Assert.False(RotatedRect2D.TryParse("1,2,3,4", out parsed));
			Assert.True(parsed.IsEmpty);
		}

		[Fact]
		public void RotatedRectMirroredKeepsItsCornersAndRegulates()
		{
			var rr = new RotatedRect2D(0, 0, 2, 1);
			var corners = rr.Points.Select(p => Vector2.TransformPoint(p, Matrix2D.Scaling(1, -1))).ToArray();
			rr.TransformOrthogonally(Matrix2D.Scaling(1, -1));
			Assert.Equal(-1d, rr.Size.Y, 12);
			rr.Regulate();
			Assert.Equal(1d, rr.Size.Y, 12);
			foreach (var corner in corners)
			{
				Assert.Contains(rr.Points, p => (p - corner).Length < 1e-9);
			}
		}

		[Fact]
		public void LinesIntersectMeasureAndRoundTripAsText()
		{
			var line = new Line2D(0, 0, 4, 0);
			Assert.True(line.IntersectsWith(new Line2D(2, -1, 0, 2)));
			Assert.False(line.IntersectsWith(new Line2D(5, -1, 0, 2)));
			Assert.True(line.IntersectsWith(new Line2D(3, 0, 5, 0)));
			Assert.False(line.IntersectsWith(new Line2D(5, 0, 5, 0)));
			Assert.False(line.IntersectsWith(new Line2D(0, 1, 4, 0)));
			// A zero-length segment touches only where its point lies on the other segment.
			Assert.False(line.IntersectsWith(new Line2D(0, 5, 0, 0)));
			Assert.False(new Line2D(0, 5, 0, 0).IntersectsWith(line));
			Assert.True(new Line2D(2, 0, 0, 0).IntersectsWith(line));

			Assert.Equal(new Vector2(6, 0), line.Intersect(new Line2D(6, 1, 0, 1)).Value);
			// The line is taken without ends; only the right half of the circle of radius 2 is in the arc.
			var arc = new EllipticalArc2D(Vector2.Zero, new Vector2(2, 2), 0, -Math.PI / 2, Math.PI);
			var crossings = new Line2D(0, 0, 0.5, 0).Intersect(arc);
			Near(new Vector2(2, 0), crossings.Single());
			Assert.Null(line.Intersect(new Line2D(0, 1, 1, 0)));

			Assert.Equal(5d, line.GetDistance(new Vector2(7, 4)), 12);
			Assert.Equal(2d, line.GetDistance(new Vector2(1, 2)), 12);
			Assert.Equal(5d, new Line2D(0, 0, 0, 0).GetDistance(new Vector2(3, 4)), 12);

			Line2D parsed;
			var diagonal = Line2D.FromStartEnd(new Vector2(1, 2), new Vector2(-3, 0.25));
			Assert.True(Line2D.TryParse(diagonal.ToString(), out parsed));
			Assert.Equal(diagonal.Origin, parsed.Origin);
			Assert.Equal(diagonal.End, parsed.End);
			Assert.False(Line2D.TryParse("1,2,3", out parsed));
		}

		[Fact]
		public void InfiniteLinesClipToARectangle()
		{
			var rect = new Rect2D(0, 0, 10, 10);
			var both = new InfiniteLine2D(new Vector2(5, 5), Vector2.UnitX);
			Assert.Null(both.Bounds);
			Assert.True(both.ClipWith(rect));
			Assert.False(both.StartIsInfinite || both.EndIsInfinite);
			Near(new Vector2(0, 5), both.Start);
			Near(new Vector2(10, 5), both.End);
			Assert.Equal(new Rect2D(0, 5, 10, 0), both.Bounds.Value);

			var ray = new InfiniteLine2D(new Vector2(5, 5), Vector2.UnitX, false, true);
			Assert.True(ray.ClipWith(rect));
			Near(new Vector2(5, 5), ray.Start);
			Assert.False(new InfiniteLine2D(new Vector2(5, 20), Vector2.UnitX).ClipWith(rect));

			var backwards = new InfiniteLine2D(Vector2.Zero, Vector2.UnitX, false, true);
			Assert.Equal(5d, backwards.GetDistance(new Vector2(-3, 4)), 12);
			Assert.Equal(4d, backwards.GetDistance(new Vector2(30, 4)), 12);
			Assert.False(backwards.IntersectsWith(new Line2D(-1, -1, 0, 2)));
			Assert.True(backwards.IntersectsWith(new Line2D(100, -1, 0, 2)));

			InfiniteLine2D parsed;
			Assert.True(InfiniteLine2D.TryParse(ray.ToString(), out parsed));
			Assert.Equal(ray.ToString(), parsed.ToString());
		}

		[Fact]
		public void InfiniteLinesMeetWithinBothRangesOnly()
		{
			var line = InfiniteLine2D.FromStartEnd(new Vector2(0, 0), new Vector2(2, 2));
			Near(new Vector2(1, 1), line.Intersect(InfiniteLine2D.FromStartEnd(new Vector2(0, 2), new Vector2(2, 0))).Value);
			Assert.Null(line.Intersect(new InfiniteLine2D(new Vector2(0, 1), new Vector2(1, 1))));

			// a segment (both ends finite) and a ray meet only inside their parameter ranges
			var segment = new InfiniteLine2D(new Vector2(0, 0), new Vector2(1, 0), false, false);
			Near(new Vector2(0.5, 0), segment.Intersect(new InfiniteLine2D(new Vector2(0.5, 3), new Vector2(0, 1))).Value);
			Assert.Null(segment.Intersect(new InfiniteLine2D(new Vector2(3, 5), new Vector2(0, 1))));
			var rayUp = new InfiniteLine2D(new Vector2(0.5, 1), new Vector2(0, 1), false, true);
			Assert.Null(segment.Intersect(rayUp));
		}

		[Fact]
		public void CoordinateSystemMapsLocalToWorldAndBack()
		{
			var system = new CoordinateSystem2D(new Vector2(10, 0), Math.PI / 2, 2);
			var world = Vector2.TransformPoint(new Vector2(1, 0), system.LocalToWorldMatrix);
			Near(new Vector2(10, 2), world);
			Near(new Vector2(1, 0), Vector2.TransformPoint(world, system.Matrix.WorldToLocal));
			Assert.True(CoordinateSystem2D.Identity.IsIdentity);
			Assert.False(system.IsIdentity);

			CoordinateSystem2D parsed;
			Assert.True(CoordinateSystem2D.TryParse(system.ToString(), out parsed));
			Assert.Equal(system.Angle, parsed.Angle, 12);
			Assert.Equal(system.Scaling, parsed.Scaling);
		}
	}
}
