using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The 2D standard elements of lines and curves (037), each made by its factory and put in a model:
	/// bounds, hit tests, moves and scaling with undo and redo, trackers.
	/// </summary>
	public class CurveFamilyTests
	{
		[Fact]
		public void LineMovesWithUndoAndRedoAndItsEndFollowsItsTracker()
		{
			var element = (Line2DElement)Line2DElementFactory.Instance.CreateElement();
			element.Line = new Line2D(new Vector2(0, 0), new Vector2(10, 0));
			var bench = new ElementBench(element);

			Assert.Equal(10, bench.Bounds().Size.X, 9);
			Assert.True(bench.Hits(5, 0.05));
			Assert.False(bench.Hits(5, 1));

			Assert.True(bench.Translate(1, 2));
			Assert.Equal(new Vector2(1, 2), bench.Get<Line2DElement>().Line.Origin);
			bench.Undo();
			Assert.Equal(new Vector2(0, 0), bench.Get<Line2DElement>().Line.Origin);
			bench.Redo();
			Assert.Equal(new Vector2(1, 2), bench.Get<Line2DElement>().Line.Origin);

			Assert.True(bench.Scale(2, 1, 2));
			Assert.Equal(20, bench.Get<Line2DElement>().Line.Vector.X, 9);

			var trackers = bench.Trackers();
			Assert.Equal(3, trackers.Count);
			var end = trackers.Single(t => t.Tag == 1);
			Assert.True(bench.Track(end, 0, 5));
			Assert.Equal(new Vector2(21, 7), bench.Get<Line2DElement>().Line.End);
		}

		[Fact]
		public void InfiniteLineIsHitFarBeyondItsPoints()
		{
			var element = (InfiniteLine2DElement)InfiniteLine2DElementFactory.Instance.CreateElement();
			element.InfiniteLine = new InfiniteLine2D(new Vector2(0, 0), new Vector2(1, 0));
			var bench = new ElementBench(element);

			Assert.True(bench.Hits(1000, 0.05));
			Assert.False(bench.Hits(1000, 1));
			Assert.True(bench.Translate(0, 1));
			Assert.True(bench.Hits(-1000, 1.05));
			Assert.NotEmpty(bench.Trackers());
		}

		[Fact]
		public void ArcIsHitOnItsTrimOnly()
		{
			var element = (Arc2DElement)Arc2DElementFactory.Instance.CreateElement();
			element.Arc = new Arc2D(new Vector2(0, 0), 5, 0, AngleType.Pi / 2);
			var bench = new ElementBench(element);

			var bounds = bench.Bounds();
			Assert.Equal(5, bounds.Size.X, 6);
			Assert.Equal(5, bounds.Size.Y, 6);
			Assert.True(bench.Hits(5 / RealType.Sqrt2, 5 / RealType.Sqrt2));
			Assert.False(bench.Hits(-5, 0));

			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(10, bench.Get<Arc2DElement>().Arc.Radius, 9);
			bench.Undo();
			Assert.Equal(5, bench.Get<Arc2DElement>().Arc.Radius, 9);
			Assert.NotEmpty(bench.Trackers());
		}

		[Fact]
		public void EllipticalArcMovesAndScales()
		{
			var element = (EllipticalArc2DElement)EllipticalArc2DElementFactory.Instance.CreateElement();
			element.EllipticalArc = new EllipticalArc2D(new Vector2(0, 0), new Vector2(4, 2), 0, 0, AngleType.Pi);
			var bench = new ElementBench(element);

			Assert.True(bench.Hits(0, 2));
			Assert.False(bench.Hits(0, -2));
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 1), bench.Get<EllipticalArc2DElement>().EllipticalArc.Center);
			Assert.True(bench.Scale(2, 1, 1));
			Assert.Equal(8, bench.Get<EllipticalArc2DElement>().EllipticalArc.Radius.X, 9);
			Assert.NotEmpty(bench.Trackers());
		}

		[Fact]
		public void BezierAndPolyBezierFollowTheirControlPoints()
		{
			var bezier = (Bezier2DElement)Bezier2DElementFactory.Instance.CreateElement();
			bezier.Bezier = new Bezier2D(new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 5), new Vector2(10, 5));
			var bench = new ElementBench(bezier);
			Assert.True(bench.Hits(5, 3.75, 0.05));
			Assert.True(bench.Translate(0, 1));
			Assert.Equal(new Vector2(0, 1), bench.Get<Bezier2DElement>().Bezier.Origin);
			Assert.Equal(4, bench.Trackers().Count);

			var polyBezier = (PolyBezier2DElement)PolyBezier2DElementFactory.Instance.CreateElement();
			polyBezier.PolyBezier = new PolyBezier2D(new Vector2(0, 0), new Vector2(0, 5), new Vector2(10, 5), new Vector2(10, 0));
			bench = new ElementBench(polyBezier);
			Assert.True(bench.Hits(5, 3.75, 0.05));
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(20, bench.Get<PolyBezier2DElement>().PolyBezier.Points[3].X, 9);
		}

	}
}
