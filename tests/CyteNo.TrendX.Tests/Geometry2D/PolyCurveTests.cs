using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Geometry2D
{
	public class PolyCurveTests
	{
		const double Pi = System.Math.PI;

		internal static PolyCurvePoint2D P(PolyCurvePointType2D type, double x, double y)
		{
			return new PolyCurvePoint2D() { Type = type, Position = new Vector2(x, y) };
		}

		// A line from (0, 0) to (2, 0), a counter-clockwise half circle about (3, 0) to (4, 0), and
		// a Bézier back up to (4, 2).
		static PolyCurvePoint2D[] Sample()
		{
			return new[]
			{
				P(PolyCurvePointType2D.Line, 0, 0),
				P(PolyCurvePointType2D.Arc, 2, 0),
				P(PolyCurvePointType2D.Control, 3, 0),
				P(PolyCurvePointType2D.Bezier, 4, 0),
				P(PolyCurvePointType2D.Control, 5, 1),
				P(PolyCurvePointType2D.Control, 5, 2),
				P(PolyCurvePointType2D.Line, 4, 2),
			};
		}

		[Fact]
		public void EachVertexStartsAnEdgeOfItsKindAndTheControlsShapeIt()
		{
			var edges = new PolyCurve2D(Sample()).Edges.ToArray();
			Assert.Equal(3, edges.Length);
			var line = Assert.IsType<Line2D>(edges[0]);
			ArcTests.Near(new Vector2(2, 0), line.End);
			var arc = Assert.IsType<Arc2D>(edges[1]);
			ArcTests.Near(new Vector2(3, 0), arc.Center);
			ArcTests.Near(Pi, arc.Trim.Size);
			ArcTests.Near(new Vector2(4, 0), arc.End);
			var bezier = Assert.IsType<Bezier2D>(edges[2]);
			ArcTests.Near(new Vector2(5, 1), bezier.Control0);
			ArcTests.Near(new Vector2(4, 2), bezier.End);

			// The counter-clockwise half circle from (2, 0) to (4, 0) dips to y = -1.
			var bounds = new PolyCurve2D(Sample()).Bounds;
			ArcTests.Near(0, -1, 4.75, 2, bounds);

			Assert.Equal(new[] { 0, 1, 3 }, PolyCurve2D.GetEdgeIndices(Sample(), false));
			Assert.Equal(new[] { 0, 1, 3, 6 }, PolyCurve2D.GetEdgeIndices(Sample(), true));
			var closing = Assert.IsType<Line2D>(PolyCurve2D.GetEdge(Sample(), 6));
			ArcTests.Near(Vector2.Zero, closing.End);
		}

		[Fact]
		public void AnEmptyOrSinglePointCurveHasNoEdges()
		{
			var empty = new PolyCurve2D();
			Assert.Empty(empty.Edges);
			Assert.True(empty.Bounds.IsEmpty);
			Assert.Equal(string.Empty, empty.ToString());
			Assert.Empty(new PolyCurveArea2D(P(PolyCurvePointType2D.Line, 1, 1)).Edges);
			Assert.False(new PolyCurveArea2D().Contains(Vector2.Zero));
		}

		[Fact]
		public void AnEdgeShortOfControlsKeepsTheKindOfItsVertex()
		{
			// The renderers cast each edge by its vertex's kind, so missing controls must not
			// turn an elliptical arc or a Bezier into a line.
			var halfCircle = Assert.IsType<EllipticalArc2D>(PolyCurve2D.GetEdge(new[]
			{
				P(PolyCurvePointType2D.EllipticalArc, 0, 0), P(PolyCurvePointType2D.Line, 2, 0),
			}, 0));
			ArcTests.Near(new Vector2(1, -1), halfCircle.GetPoint(halfCircle.Trim.Center), 1e-9);
			var straight = Assert.IsType<Bezier2D>(PolyCurve2D.GetEdge(new[]
			{
				P(PolyCurvePointType2D.Bezier, 0, 0), P(PolyCurvePointType2D.Line, 3, 0),
			}, 0));
			ArcTests.Near(new Vector2(1, 0), straight.Control0);
		}

		[Fact]
		public void AStretchTurnsArcsIntoEllipticalArcsThatFollowThePoints()
		{
			var curve = new PolyCurve2D(Sample());
			var stretch = Matrix2D.Scaling(1, 2);
			var moved = PolyCurve2D.Transform(curve, stretch);
			Assert.Equal(8, moved.Points.Length);
			Assert.Equal(7, curve.Points.Length);
			var ellipticalArc = Assert.IsType<EllipticalArc2D>(moved.Edges.ElementAt(1));
			var arc = (Arc2D)curve.Edges.ElementAt(1);
			for (int i = 0; i <= 4; i++)
			{
				var point = arc.GetPseudoPolyline(4).Points[i];
				point.TransformPoint(stretch);
				ArcTests.Near(point, ellipticalArc.GetPseudoPolyline(4).Points[i], 1e-9);
			}

			// A mirror keeps the arc an arc but turns it clockwise, so it still bulges away.
			var mirrored = PolyCurve2D.Transform(curve, Matrix2D.Scaling(1, -1));
			var mirroredArc = Assert.IsType<Arc2D>(mirrored.Edges.ElementAt(1));
			ArcTests.Near(-Pi, mirroredArc.Trim.Size);
			ArcTests.Near(1, mirrored.Bounds.Origin.Y + mirrored.Bounds.Size.Y);
		}

		[Fact]
		public void PolyEdgesGatherRunsOfLinesAndBeziers()
		{
			var points = new[]
			{
				P(PolyCurvePointType2D.Line, 0, 0),
				P(PolyCurvePointType2D.Line, 1, 0),
				P(PolyCurvePointType2D.Bezier, 2, 0),
				P(PolyCurvePointType2D.Control, 2, 1),
				P(PolyCurvePointType2D.Control, 3, 1),
				P(PolyCurvePointType2D.Bezier, 3, 0),
				P(PolyCurvePointType2D.Control, 3, -1),
				P(PolyCurvePointType2D.Control, 4, -1),
				P(PolyCurvePointType2D.Line, 4, 0),
			};
			var polyEdges = PolyCurve2D.GetPolyEdges(points, false).ToArray();
			Assert.Equal(2, polyEdges.Length);
			Assert.Equal(3, Assert.IsType<Polyline2D>(polyEdges[0]).Points.Length);
			Assert.Equal(7, Assert.IsType<PolyBezier2D>(polyEdges[1]).Points.Length);

			Polyline2D polyline;
			PolyBezier2D polyBezier;
			Assert.Equal(0, new PolyCurve2D(points).Optimize(out polyline, out polyBezier));
			Assert.Null(polyline.Points);
			Assert.Equal(13, polyBezier.Points.Length);
			Assert.Equal(1, new PolyCurve2D(Sample()).Optimize(out polyline, out polyBezier));

			Polygon2D polygon;
			PolyBezierArea2D area;
			Assert.Equal(0, new PolyCurveArea2D(points.Take(2).ToArray()).Optimize(out polygon, out area));
			Assert.Equal(2, polygon.Points.Length);
		}

		[Fact]
		public void AnAreaHoldsThePointsInsideItsArcs()
		{
			// A unit square whose right side is replaced by a half circle bulging out to x = 1.5.
			var area = new PolyCurveArea2D(
				P(PolyCurvePointType2D.Line, 0, 0),
				P(PolyCurvePointType2D.Arc, 1, 0),
				P(PolyCurvePointType2D.Control, 1, 0.5),
				P(PolyCurvePointType2D.Line, 1, 1),
				P(PolyCurvePointType2D.Line, 0, 1));
			Assert.True(area.Contains(new Vector2(1.4, 0.5)));
			Assert.False(area.Contains(new Vector2(1.6, 0.5)));
			Assert.False(area.Contains(new Vector2(-0.1, 0.5)));
			ArcTests.Near(0, 0, 1.5, 1, area.Bounds);
		}

		[Fact]
		public void AHoledAreaListsItsFrameThenItsHolesAndMovesThemTogether()
		{
			var frame = new PolyCurveArea2D(
				P(PolyCurvePointType2D.Line, 0, 0), P(PolyCurvePointType2D.Line, 10, 0),
				P(PolyCurvePointType2D.Line, 10, 10), P(PolyCurvePointType2D.Line, 0, 10));
			var hole = new PolyCurveArea2D(
				P(PolyCurvePointType2D.Arc, 6, 5), P(PolyCurvePointType2D.Control, 5, 5));
			var holed = new HoledPolyCurveArea2D(frame, hole);
			var loops = holed.Loops.ToArray();
			Assert.Equal(2, loops.Length);
			Assert.Same(frame.Points, loops[0].Points);
			Assert.True(loops[1].Contains(new Vector2(5, 5.5)));
			ArcTests.Near(0, 0, 10, 10, holed.Bounds);

			var copy = holed.Clone();
			copy.Transform(Matrix2D.Translation(1, 1));
			ArcTests.Near(new Vector2(6, 6), copy.Holes[0].Points[1].Position);
			ArcTests.Near(new Vector2(5, 5), holed.Holes[0].Points[1].Position);
			ArcTests.Near(1, 1, 11, 11, holed.GetTransformedBounds(Matrix2D.Translation(1, 1)));

			HoledPolyCurveArea2D parsed;
			Assert.True(HoledPolyCurveArea2D.TryParse(holed.ToString(), out parsed));
			Assert.Single(parsed.Holes);
			Assert.Equal(PolyCurvePointType2D.Arc, parsed.Holes[0].Points[0].GeometryType);
			Assert.Equal(4, parsed.Frame.Points.Length);
			Assert.True(HoledPolyCurveArea2D.TryParse(frame.ToString(), out parsed));
			Assert.Empty(parsed.Holes);
		}
	}
}
