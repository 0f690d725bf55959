using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;
using static CyteNo.TrendX.Tests.Elements2D.PolylineFamilyTests;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The 2D standard areas (037): poly-curve areas (holed too), poly-Bézier areas, circles, ellipses,
	/// rects and rotated rects, each made by its factory and put in a model: bounds, hit tests, moves and
	/// scaling with undo, trackers; a transform that the kind can't take leaves another kind in its place.
	/// </summary>
	public class AreaFamilyTests
	{
		private static PolyCurveArea2D SquareArea(double x, double y, double size)
		{
			return new PolyCurveArea2D(
				Point(x, y, PolyCurvePointType2D.Line), Point(x + size, y, PolyCurvePointType2D.Line),
				Point(x + size, y + size, PolyCurvePointType2D.Line), Point(x, y + size, PolyCurvePointType2D.Line));
		}

		private static bool Transform(ElementBench bench, Matrix2D matrix)
		{
			return bench.Edit("transform", new Transform2DElementOperation(matrix, false));
		}

		[Fact]
		public void PolyCurveAreaMovesScalesAndTracksItsClosingEdge()
		{
			var element = (PolyCurveArea2DElement)PolyCurveArea2DElementFactory.Instance.CreateElement();
			element.PolyCurveArea = SquareArea(0, 0, 10);
			var bench = new ElementBench(element);

			Assert.Equal(10, bench.Bounds().Size.X, 9);
			Assert.True(bench.Hits(0.05, 5));
			Assert.True(bench.Translate(1, 1));
			Assert.True(bench.Scale(2, 1, 1));
			Assert.Equal(new Vector2(21, 21), bench.Get<PolyCurveArea2DElement>().PolyCurveArea.Points[2].Position);
			bench.Undo();
			bench.Undo();

			var trackers = bench.Trackers();
			Assert.Equal(8, trackers.Count);
			Assert.True(bench.Track(trackers.Single(t => t.Tag == (3 | 0x80000000u)), -2, 0));
			var points = bench.Get<PolyCurveArea2DElement>().PolyCurveArea.Points.Select(p => p.Position);
			Assert.Equal(new[] { new Vector2(-2, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(-2, 10) }, points);

			// The edge count and the first point, each under its own name.
			var information = new GetInformationElementOperation(bench.Model, NotationSituations.Normal);
			bench.Iterator.Operate(information);
			var values = information.Informations.ToDictionary(i => i.Key, i => i.Value);
			Assert.Equal(new[] { "4", "-2.000", "0.000" }, new[] { values["EdgeCount"], values["StartX"], values["StartY"] });
		}

		[Fact]
		public void HoledPolyCurveAreaTracksItsHoleByTheTagsAfterTheFrame()
		{
			var element = (HoledPolyCurveArea2DElement)HoledPolyCurveArea2DElementFactory.Instance.CreateElement();
			element.HoledPolyCurveArea = new HoledPolyCurveArea2D(SquareArea(0, 0, 10), SquareArea(4, 4, 2));
			var bench = new ElementBench(element);

			Assert.Equal(10, bench.Bounds().Size.X, 9);
			Assert.True(bench.Hits(4, 5));
			Assert.True(bench.Translate(1, 0));
			Assert.Equal(new Vector2(5, 4), bench.Get<HoledPolyCurveArea2DElement>().HoledPolyCurveArea.Holes[0].Points[0].Position);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(22, bench.Bounds().Size.X + bench.Bounds().Origin.X, 9);
			bench.Undo();
			bench.Undo();

			// Eight trackers the frame, eight the hole; the hole's tags follow the frame's four points.
			var trackers = bench.Trackers();
			Assert.Equal(16, trackers.Count);
			Assert.True(bench.Track(trackers.Single(t => t.Tag == 4 + 2), 1, 1));
			var area = bench.Get<HoledPolyCurveArea2DElement>().HoledPolyCurveArea;
			Assert.Equal(new Vector2(7, 7), area.Holes[0].Points[2].Position);
			Assert.Equal(new Vector2(10, 10), area.Frame.Points[2].Position);
		}

		[Fact]
		public void PolyBezierAreaMovesItsControlPoints()
		{
			var element = (PolyBezierArea2DElement)PolyBezierArea2DElementFactory.Instance.CreateElement();
			// Two curves, each bulging out of the segment from (0, 0) to (10, 0).
			element.PolyBezierArea = new PolyBezierArea2D(
				new Vector2(0, 0), new Vector2(0, 4), new Vector2(10, 4),
				new Vector2(10, 0), new Vector2(10, -4), new Vector2(0, -4));
			var bench = new ElementBench(element);

			Assert.Equal(6, bench.Bounds().Size.Y, 6);
			Assert.True(bench.Hits(5, 3, 0.05));
			Assert.False(bench.Hits(5, 4));
			Assert.True(bench.Translate(0, 1));
			Assert.True(bench.Scale(2, 0, 1));
			Assert.True(bench.Hits(10, 7, 0.05));
			bench.Undo();
			bench.Undo();

			// A vertex and two controls a curve.
			var trackers = bench.Trackers();
			Assert.Equal(6, trackers.Count);
			Assert.True(bench.Track(trackers.Single(t => t.Tag == 1), 0, 4));
			Assert.Equal(new Vector2(0, 8), bench.Get<PolyBezierArea2DElement>().PolyBezierArea.Points[1]);
		}

		[Fact]
		public void CircleScalesAndTracksItsRadius()
		{
			var element = (Circle2DElement)Circle2DElementFactory.Instance.CreateElement();
			element.Circle = new Circle2D(0, 0, 5);
			var bench = new ElementBench(element);

			Assert.Equal(10, bench.Bounds().Size.X, 9);
			Assert.True(bench.Hits(0, 5));
			Assert.False(bench.Hits(0, 4));
			Assert.True(bench.Translate(1, 0));
			Assert.True(bench.Scale(2, 1, 0));
			Assert.Equal(10, bench.Get<Circle2DElement>().Circle.Radius, 9);
			bench.Undo();
			bench.Undo();

			// Four points on the circle, the centre.
			var trackers = bench.Trackers();
			Assert.Equal(5, trackers.Count);
			Assert.True(bench.Track(trackers.First(t => t.Type == TrackerType.Circle), 2, 0));
			Assert.Equal(7, bench.Get<Circle2DElement>().Circle.Radius, 9);
			Assert.True(bench.Track(trackers.Single(t => t.Type == TrackerType.FreeTranslate), 1, 1));
			Assert.Equal(new Vector2(1, 1), bench.Get<Circle2DElement>().Circle.Center);

			// The radius is a length, shown as one.
			var information = new GetInformationElementOperation(bench.Model, NotationSituations.Normal);
			bench.Iterator.Operate(information);
			Assert.Contains(new KeyValuePair<string, string>("Radius", "7.000"), information.Informations);
		}

		[Fact]
		public void CircleStretchedOneWayBecomesAnEllipseUntilUndone()
		{
			var element = (Circle2DElement)Circle2DElementFactory.Instance.CreateElement();
			element.Circle = new Circle2D(0, 0, 5);
			var bench = new ElementBench(element);

			Assert.True(Transform(bench, Matrix2D.Scaling(2, 1)));
			var ellipse = bench.Get<Ellipse2DElement>().Ellipse;
			Assert.Equal(10, bench.Bounds().Size.Y, 9);
			Assert.Equal(20, bench.Bounds().Size.X, 9);
			Assert.Equal(new Vector2(0, 0), ellipse.Center);
			bench.Undo();
			Assert.Equal(5, bench.Get<Circle2DElement>().Circle.Radius, 9);
			// Doubled both ways, it stays a circle.
			Assert.True(Transform(bench, Matrix2D.Scaling(2)));
			Assert.Equal(10, bench.Get<Circle2DElement>().Circle.Radius, 9);
		}

		[Fact]
		public void EllipseScalesAndTracksItsRadius()
		{
			var element = (Ellipse2DElement)Ellipse2DElementFactory.Instance.CreateElement();
			element.Ellipse = new Ellipse2D(new Vector2(0, 0), new Vector2(4, 2), 0);
			var bench = new ElementBench(element);

			Assert.Equal(4, bench.Bounds().Size.Y, 9);
			Assert.True(bench.Hits(4, 0));
			Assert.False(bench.Hits(2, 0));
			Assert.True(bench.Translate(0, 1));
			Assert.True(bench.Scale(2, 0, 1));
			Assert.Equal(new Vector2(8, 4), bench.Get<Ellipse2DElement>().Ellipse.Radius);
			bench.Undo();
			bench.Undo();

			var trackers = bench.Trackers();
			Assert.Equal(6, trackers.Count);
			Assert.True(bench.Track(trackers.Single(t => t.Type == TrackerType.Move && t.Tag == 0), 2, 0));
			Assert.Equal(6, bench.Get<Ellipse2DElement>().Ellipse.Radius.X, 9);
		}

		[Fact]
		public void RectScalesAndTurnedBecomesARotatedRect()
		{
			var element = (Rect2DElement)Rect2DElementFactory.Instance.CreateElement();
			element.Rect = new Rect2D(0, 0, 4, 2);
			var bench = new ElementBench(element);

			Assert.Equal(2, bench.Bounds().Size.Y, 9);
			Assert.True(bench.Hits(4, 1));
			Assert.False(bench.Hits(3, 1));
			Assert.True(bench.Translate(1, 0));
			Assert.True(bench.Scale(2, 1, 0));
			Assert.Equal(new Vector2(8, 4), bench.Get<Rect2DElement>().Rect.Size);
			bench.Undo();
			bench.Undo();
			// Four corners, four edge midpoints, the centre; a corner dragged moves two sides.
			var trackers = bench.Trackers();
			Assert.Equal(9, trackers.Count);
			Assert.True(bench.Track(trackers.First(t => t.Type == TrackerType.Corner), 1, 1));
			var size = bench.Get<Rect2DElement>().Rect.Size;
			Assert.Equal(1, System.Math.Abs(size.X - 4), 9);
			Assert.Equal(1, System.Math.Abs(size.Y - 2), 9);
			bench.Undo();

			Assert.True(Transform(bench, Matrix2D.Rotation(AngleType.Pi / 4)));
			Assert.Equal(AngleType.Pi / 4, bench.Get<RotatedRect2DElement>().RotatedRect.Angle, 9);
			bench.Undo();
			Assert.Equal(new Vector2(4, 2), bench.Get<Rect2DElement>().Rect.Size);
		}

		[Fact]
		public void RotatedRectKeepsItsAngleThroughMovesAndScaling()
		{
			var element = (RotatedRect2DElement)RotatedRect2DElementFactory.Instance.CreateElement();
			element.RotatedRect = new RotatedRect2D(0, 0, 4, 2, AngleType.Pi / 2);
			var bench = new ElementBench(element);

			// Turned a quarter about its origin, it stands 2 wide and 4 high to the left of the origin.
			var bounds = bench.Bounds();
			Assert.Equal(-2, bounds.Origin.X, 9);
			Assert.Equal(4, bounds.Size.Y, 9);
			Assert.True(bench.Hits(-2, 2));
			Assert.False(bench.Hits(2, 2));
			Assert.True(bench.Translate(1, 0));
			Assert.True(bench.Scale(2, 1, 0));
			var rotatedRect = bench.Get<RotatedRect2DElement>().RotatedRect;
			Assert.Equal(8, rotatedRect.Size.X, 9);
			Assert.Equal(AngleType.Pi / 2, rotatedRect.Angle, 9);
			bench.Undo();
			Assert.Equal(4, bench.Get<RotatedRect2DElement>().RotatedRect.Size.X, 9);
			// Four corners, four edge midpoints, the centre, the outer handle.
			Assert.Equal(10, bench.Trackers().Count);
		}
	}
}
