using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The 2D standard polylines, polygons and poly-curves (037), each made by its factory and put in a
	/// model: bounds, hit tests, moves and scaling with undo, trackers; a restricted tracker moves a
	/// vertex or an edge so that its neighbours keep their directions.
	/// </summary>
	public class PolylineFamilyTests
	{
		private static readonly Vector2[] Square = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10) };

		[Fact]
		public void PolylineVertexTrackerKeepsTheNeighbouringEdgesDirections()
		{
			var element = (Polyline2DElement)Polyline2DElementFactory.Instance.CreateElement();
			element.Polyline = new Polyline2D((Vector2[])Square.Clone());
			var bench = new ElementBench(element);

			Assert.Equal(10, bench.Bounds().Size.Y, 9);
			Assert.True(bench.Hits(10.05, 5));
			Assert.False(bench.Hits(5, 0.5));
			Assert.True(bench.Translate(1, 0));
			Assert.True(bench.Scale(2, 1, 0));
			Assert.Equal(new Vector2(21, 20), bench.Get<Polyline2DElement>().Polyline.Points[2]);
			bench.Undo();
			bench.Undo();
			Assert.Equal(Square, bench.Get<Polyline2DElement>().Polyline.Points);

			// Three edges: a start and a centre tracker each, and the end point.
			var trackers = bench.Trackers();
			Assert.Equal(7, trackers.Count);
			// The second vertex moved by (2, 3): the edges beside it stay horizontal and vertical, so the
			// first point slides up its perpendicular and the third along the last edge.
			Assert.True(bench.Track(trackers.Single(t => t.Tag == 1), 2, 3, true));
			Assert.Equal(new[] { new Vector2(0, 3), new Vector2(12, 3), new Vector2(12, 10), new Vector2(0, 10) }, bench.Get<Polyline2DElement>().Polyline.Points);
			bench.Undo();
			// Unrestricted, the vertex alone moves.
			Assert.True(bench.Track(trackers.Single(t => t.Tag == 1), 2, 3));
			Assert.Equal(new[] { new Vector2(0, 0), new Vector2(12, 3), new Vector2(10, 10), new Vector2(0, 10) }, bench.Get<Polyline2DElement>().Polyline.Points);
		}

		[Fact]
		public void PolygonClosingEdgeMovesBetweenTheEdgesBesideIt()
		{
			var element = (Polygon2DElement)Polygon2DElementFactory.Instance.CreateElement();
			element.Polygon = new Polygon2D((Vector2[])Square.Clone());
			var bench = new ElementBench(element);

			Assert.True(bench.Hits(0.05, 5));
			Assert.True(bench.Translate(0, 1));
			Assert.Equal(new Vector2(0, 1), bench.Get<Polygon2DElement>().Polygon.Points[0]);
			Assert.True(bench.Scale(2, 0, 1));
			Assert.Equal(20, bench.Bounds().Size.X, 9);
			bench.Undo();
			bench.Undo();

			// Four edges, no separate end point.
			var trackers = bench.Trackers();
			Assert.Equal(8, trackers.Count);
			// The closing edge, from the last point back to the first, moved 2 to the left.
			Assert.True(bench.Track(trackers.Single(t => t.Tag == (3 | 0x80000000u)), -2, 0, true));
			Assert.Equal(new[] { new Vector2(-2, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(-2, 10) }, bench.Get<Polygon2DElement>().Polygon.Points);
		}

		[Fact]
		public void PolyCurveOfALineAndAnArcMovesTheirCommonVertexAlongBoth()
		{
			var element = (PolyCurve2DElement)PolyCurve2DElementFactory.Instance.CreateElement();
			// A line to (10, 0), then an arc about (10, 5) through (15, 5) up to (10, 10).
			element.PolyCurve = new PolyCurve2D(
				Point(0, 0, PolyCurvePointType2D.Line), Point(10, 0, PolyCurvePointType2D.PositiveArc),
				Point(10, 5, PolyCurvePointType2D.Control), Point(10, 10, PolyCurvePointType2D.Line));
			var bench = new ElementBench(element);

			Assert.Equal(15, bench.Bounds().Size.X, 6);
			Assert.True(bench.Hits(15, 5));
			Assert.False(bench.Hits(5, 5));
			Assert.True(bench.Translate(0, -5));
			Assert.True(bench.Scale(2, 10, 0));
			Assert.True(bench.Hits(20, 0));
			bench.Undo();
			bench.Undo();

			// The line's start and centre, the arc's start and pass, the end.
			var trackers = bench.Trackers();
			Assert.Equal(5, trackers.Count);
			Assert.True(bench.Track(trackers.Single(t => t.Tag == 1), 2, 3, true));
			var points = bench.Get<PolyCurve2DElement>().PolyCurve.Points.Select(p => p.Position);
			Assert.Equal(new[] { new Vector2(0, 3), new Vector2(12, 3), new Vector2(10, 5), new Vector2(12, 10) }, points);
		}

		[Fact]
		public void PolyCurveBezierControlMirrorsOnlyIntoTheBezierBesideIt()
		{
			// Two Béziers, each from its vertex through two controls to the next vertex, the second one
			// ending the (open) curve.
			var element = (PolyCurve2DElement)PolyCurve2DElementFactory.Instance.CreateElement();
			element.PolyCurve = new PolyCurve2D(
				Point(0, 0, PolyCurvePointType2D.Bezier), Point(0, 5, PolyCurvePointType2D.Control), Point(10, 5, PolyCurvePointType2D.Control),
				Point(10, 0, PolyCurvePointType2D.Bezier), Point(10, -5, PolyCurvePointType2D.Control), Point(20, -5, PolyCurvePointType2D.Control),
				Point(20, 0, PolyCurvePointType2D.Line));
			var bench = new ElementBench(element);
			// Restricted, the first Bézier's second control turns the next one's first control about (10, 0).
			Assert.True(bench.Track(bench.Trackers().Single(t => t.Tag == 2), 1, 0, true));
			var points = bench.Get<PolyCurve2DElement>().PolyCurve.Points.Select(p => p.Position).ToArray();
			Assert.Equal(new Vector2(11, 5), points[2]);
			Assert.Equal(new Vector2(9, -5), points[4]);
			// The last control has no Bézier after it: it moves alone.
			Assert.True(bench.Track(bench.Trackers().Single(t => t.Tag == 5), 1, 1, true));
			Assert.Equal(new Vector2(21, -4), bench.Get<PolyCurve2DElement>().PolyCurve.Points[5].Position);
			Assert.Equal(new Vector2(20, 0), bench.Get<PolyCurve2DElement>().PolyCurve.Points[6].Position);

			// A Bézier on each side of an elliptical arc about (15, 0): their controls leave the arc as it is.
			element = (PolyCurve2DElement)PolyCurve2DElementFactory.Instance.CreateElement();
			element.PolyCurve = new PolyCurve2D(
				Point(0, 0, PolyCurvePointType2D.Bezier), Point(0, 5, PolyCurvePointType2D.Control), Point(10, 5, PolyCurvePointType2D.Control),
				Point(10, 0, PolyCurvePointType2D.EllipticalArc), Point(15, 0, PolyCurvePointType2D.Control), Point(15, 5, PolyCurvePointType2D.Control),
				Point(20, 0, PolyCurvePointType2D.Bezier), Point(20, 5, PolyCurvePointType2D.Control), Point(30, 5, PolyCurvePointType2D.Control),
				Point(30, 0, PolyCurvePointType2D.Line));
			bench = new ElementBench(element);
			var before = element.PolyCurve.Points.Select(p => p.Position).ToArray();
			Assert.True(bench.Track(bench.Trackers().Single(t => t.Tag == 2), 1, 0, true));
			Assert.True(bench.Track(bench.Trackers().Single(t => t.Tag == 7), 1, 0, true));
			before[2] = new Vector2(11, 5);
			before[7] = new Vector2(21, 5);
			Assert.Equal(before, bench.Get<PolyCurve2DElement>().PolyCurve.Points.Select(p => p.Position));
		}

		internal static PolyCurvePoint2D Point(double x, double y, PolyCurvePointType2D type)
		{
			return new PolyCurvePoint2D { Position = new Vector2(x, y), Type = type };
		}
	}
}
