using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry2D
{
	public class ArcTests
	{
		const double Pi = System.Math.PI;

		internal static void Near(double expected, double actual, double tolerance = 1e-9)
		{
			Assert.True(System.Math.Abs(expected - actual) <= tolerance, "expected " + expected + " but was " + actual);
		}

		internal static void Near(Vector2 expected, Vector2 actual, double tolerance = 1e-9)
		{
			Assert.True((expected - actual).Length <= tolerance, "expected " + expected.X + "," + expected.Y + " but was " + actual.X + "," + actual.Y);
		}

		internal static void Near(double left, double bottom, double right, double top, Rect2D actual, double tolerance = 1e-9)
		{
			Near(left, actual.Origin.X, tolerance);
			Near(bottom, actual.Origin.Y, tolerance);
			Near(right, actual.Origin.X + actual.Size.X, tolerance);
			Near(top, actual.Origin.Y + actual.Size.Y, tolerance);
		}

		[Fact]
		public void BoundsTakeTheTopOfAnArcThatPassesIt()
		{
			// From 45 to 135 degrees the arc rises to the top of the circle between its ends.
			var arc = new Arc2D(new Vector2(1, 1), 2, Pi / 4, Pi / 2);
			var s = System.Math.Sqrt(2);
			Near(1 - s, 1 + s, 1 + s, 3, arc.Bounds);
		}

		[Fact]
		public void ArcThroughThreePointsTurnsTheWayThePassPointLies()
		{
			var upper = Arc2D.FromStartEndPass(new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1)).Value;
			Near(new Vector2(0, 0), upper.Center);
			Near(1, upper.Radius);
			Near(Pi, upper.Trim.Size);

			var lower = Arc2D.FromStartEndPass(new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, -1)).Value;
			Near(-Pi, lower.Trim.Size);
			Near(new Vector2(-1, 0), lower.End);

			Assert.Null(Arc2D.FromStartEndPass(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0)));
		}

		[Fact]
		public void DistanceAndSegmentHitsLookOnlyAtTheTrimmedPart()
		{
			var arc = new Arc2D(Vector2.Zero, 1, 0, Pi / 2);
			Near(0.5, arc.GetDistance(new Vector2(0, 1.5)));
			// Below the arc's end the nearest point is the start (1, 0).
			Near(1, arc.GetDistance(new Vector2(1, -1)));

			Assert.True(arc.IntersectsWith(Line2D.FromStartEnd(new Vector2(0, 0), new Vector2(2, 2))));
			Assert.False(arc.IntersectsWith(Line2D.FromStartEnd(new Vector2(0, 0), new Vector2(-2, -2))));
			Assert.False(arc.IntersectsWith(Line2D.FromStartEnd(new Vector2(0, 0), new Vector2(0.5, 0.5))));
		}

		[Fact]
		public void ASimilarityKeepsAnArcAndAStretchMakesAnEllipticalArc()
		{
			var arc = new Arc2D(new Vector2(1, 0), 1, 0, Pi / 2);

			Arc2D rotated;
			EllipticalArc2D unused;
			var matrix = Matrix2D.Rotation(Pi / 2) * Matrix2D.Scaling(2);
			Assert.Equal(0, Arc2D.TransformSuitably(arc, matrix, out rotated, out unused));
			Near(2, rotated.Radius);
			var end = arc.End;
			end.TransformPoint(matrix);
			Near(end, rotated.End);

			Arc2D unusedArc;
			EllipticalArc2D stretched;
			var stretch = Matrix2D.Scaling(3, 1);
			Assert.Equal(1, Arc2D.TransformSuitably(arc, stretch, out unusedArc, out stretched));
			var start = arc.Start;
			start.TransformPoint(stretch);
			end = arc.End;
			end.TransformPoint(stretch);
			Near(start, stretched.Start);
			Near(end, stretched.End);
			Near(3, 0, 6, 1, stretched.Bounds);
		}

		[Fact]
		public void AMirrorTurnsTheArcTheOtherWay()
		{
			var arc = new Arc2D(Vector2.Zero, 1, 0, Pi / 2);
			arc.TransformOrthogonally(Matrix2D.Scaling(1, -1));
			Near(-Pi / 2, arc.Trim.Size);
			Near(new Vector2(0, -1), arc.End);
		}

		[Fact]
		public void ClipKeepsThePiecesInsideTheRectangleInArcOrder()
		{
			// A full circle against a rectangle over its right half: the piece from -90 to 90
			// degrees stays, split at the start angle 0.
			var circle = new Arc2D(Vector2.Zero, 1, 0, 2 * Pi);
			var rect = new Rect2D(new Vector2(0, -2), new Vector2(2, 4));
			var result = Arc2D.Clip(circle, rect);
			Assert.Equal(2, result.Remains.Count);
			Assert.True(result.StartRemains);
			Assert.True(result.EndRemains);
			Assert.False(result.AllRemains);
			Near(0, result.Remains[0].Origin);
			Near(Pi / 2, result.Remains[0].Size);
			Near(3 * Pi / 2, result.Remains[1].Origin);
			Near(Pi / 2, result.Remains[1].Size);

			var inside = Arc2D.Clip(new Arc2D(new Vector2(1, 0), 0.5, 0, Pi), rect);
			Assert.True(inside.AllRemains);
			Assert.Empty(Arc2D.Clip(new Arc2D(new Vector2(-5, 0), 1, 0, Pi), rect).Remains);
		}

		[Fact]
		public void ToStringReadsBack()
		{
			var arc = new Arc2D(new Vector2(1.5, -2), 3, Pi / 6, -Pi / 3);
			Arc2D parsed;
			Assert.True(Arc2D.TryParse(arc.ToString(), out parsed));
			Near(arc.Center, parsed.Center);
			Near(arc.Radius, parsed.Radius);
			Near(arc.Trim.Origin, parsed.Trim.Origin);
			Near(arc.Trim.Size, parsed.Trim.Size);
			Assert.False(Arc2D.TryParse("1 2 3", out parsed));
		}
	}
}
