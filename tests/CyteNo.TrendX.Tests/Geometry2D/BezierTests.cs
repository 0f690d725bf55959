using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.Linq;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry2D
{
	public class BezierTests
	{
		// From (0, 0) to (4, 0) with both controls at height 4: the curve peaks at height 3.
		static readonly Bezier2D Hump = new Bezier2D(Vector2.Zero, new Vector2(4, 0), new Vector2(0, 4), new Vector2(4, 4));

		[Fact]
		public void BoundsReachThePeakWhileRoughBoundsReachTheControls()
		{
			ArcTests.Near(0, 0, 4, 3, Hump.Bounds);
			ArcTests.Near(0, 0, 4, 4, Hump.RoughBounds);
			ArcTests.Near(0, 0, 8, 3, Hump.GetTransformedBounds(Matrix2D.Scaling(2, 1)));
		}

		[Fact]
		public void HitsAreTakenOnTheCurve()
		{
			ArcTests.Near(1, Hump.GetDistance(new Vector2(2, 4)), 1e-7);
			Assert.True(Hump.IntersectsWith(Line2D.FromStartEnd(new Vector2(2, 2), new Vector2(2, 5))));
			Assert.False(Hump.IntersectsWith(Line2D.FromStartEnd(new Vector2(2, 3.5), new Vector2(2, 5))));
			Assert.False(Hump.IntersectsWith(Line2D.FromStartEnd(new Vector2(1, 1), new Vector2(3, 1))));
		}

		[Fact]
		public void DividingKeepsTheCurveAndTransformMovesIt()
		{
			Bezier2D first, second;
			Hump.DivideWith(0.5, out first, out second);
			ArcTests.Near(new Vector2(2, 3), first.End);
			ArcTests.Near(first.End, second.Start);
			ArcTests.Near(Hump.End, second.End);

			var moved = Hump;
			moved.Transform(Matrix2D.Translation(1, 2));
			ArcTests.Near(new Vector2(5, 2), moved.End);
			ArcTests.Near(new Vector2(1, 6), moved.Control0);

			var polyline = Hump.GetPseudoPolyline(4);
			Assert.Equal(5, polyline.Points.Length);
			ArcTests.Near(new Vector2(2, 3), polyline.Points[2]);
		}

		[Fact]
		public void APolyBezierSharesEndsAndAnAreaClosesBackToItsStart()
		{
			var points = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(1, -1), new Vector2(2, -1), new Vector2(2, 0) };
			var open = new PolyBezier2D(points).Edges.ToArray();
			Assert.Equal(2, open.Length);
			ArcTests.Near(open[0].End, open[1].Start);

			var area = new PolyBezierArea2D(points.Take(6).ToArray());
			var closed = area.Edges.ToArray();
			Assert.Equal(2, closed.Length);
			ArcTests.Near(new Vector2(0, 0), closed[1].End);
			Assert.True(area.Contains(new Vector2(0.5, 0.5)));
			Assert.False(area.Contains(new Vector2(1.5, 0.5)));

			Assert.Empty(new PolyBezier2D(points.Take(3).ToArray()).Edges);
			PolyBezier2D parsed;
			Assert.True(PolyBezier2D.TryParse(new PolyBezier2D(points).ToString(), out parsed));
			Assert.Equal(7, parsed.Points.Length);
		}
	}
}
