using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The 2D standard line, arc and leader dimensions (037), made by their factories and put in a model.
	/// Their terminals' shapes are WPF geometries and their texts' glyphs are measured through WPF, which
	/// Mono lacks, so they have neither here: what runs is their lines and reference lines.
	/// </summary>
	public class DimensionFamilyTests
	{
		[Fact]
		public void LineDimensionMovesAndScalesItsLineWithItsReferences()
		{
			// The dimension of (0, 0) to (4, 0), drawn at y = 1 with reference lines up from both points.
			var element = (LineDimension2DElement)LineDimension2DElementFactory.Instance.CreateElement();
			element.Component &= ~DimensionComponents2D.Terminals;
			element.Line = new Line2D(new Vector2(0, 1), new Vector2(4, 0));
			element.Reference0.Point = new Vector2(0, 0);
			element.Reference0.Line = new Line2D(new Vector2(0, 0), new Vector2(0, 1));
			element.Reference1.Point = new Vector2(4, 0);
			element.Reference1.Line = new Line2D(new Vector2(0, 0), new Vector2(0, 1));
			var bench = new ElementBench(element);

			var bounds = bench.Bounds();
			Assert.Equal(4, bounds.Size.X, 9);
			Assert.Equal(1, bounds.Size.Y, 9);
			Assert.True(bench.Hits(2, 1));
			Assert.False(bench.Hits(2, 0.5));
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 2), bench.Get<LineDimension2DElement>().Line.Origin);
			Assert.Equal(new Vector2(5, 1), bench.Get<LineDimension2DElement>().Reference1.Point);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new Vector2(8, 0), bench.Get<LineDimension2DElement>().Line.Vector);
			Assert.Equal(new Vector2(10, 2), bench.Get<LineDimension2DElement>().Reference1.Point);
			Assert.Equal(new Vector2(0, 2), bench.Get<LineDimension2DElement>().Reference1.Line.Vector);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(0, 1), bench.Get<LineDimension2DElement>().Line.Origin);
			Assert.Equal(6, bench.Trackers().Count);
		}

		[Fact]
		public void ArcDimensionMovesAndScalesItsArc()
		{
			var element = (ArcDimension2DElement)ArcDimension2DElementFactory.Instance.CreateElement();
			element.Component &= ~DimensionComponents2D.Terminals;
			element.EllipticalArc = new EllipticalArc2D(new Ellipse2D(new Vector2(0, 0), new Vector2(2, 2), 0), 0, AngleType.Pi / 2);
			var bench = new ElementBench(element);

			Assert.Equal(2, bench.Bounds().Size.X, 9);
			Assert.True(bench.Hits(System.Math.Sqrt(2), System.Math.Sqrt(2)));
			Assert.False(bench.Hits(1, 1));
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 1), bench.Get<ArcDimension2DElement>().EllipticalArc.Center);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new Vector2(4, 4), bench.Get<ArcDimension2DElement>().EllipticalArc.Radius);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(0, 0), bench.Get<ArcDimension2DElement>().EllipticalArc.Center);
			Assert.Equal(6, bench.Trackers().Count);
		}

		[Fact]
		public void LeaderDimensionMovesAndScalesItsPolyline()
		{
			var element = (LeaderDimension2DElement)LeaderDimension2DElementFactory.Instance.CreateElement();
			// The frame goes round the text.
			element.Component &= ~(DimensionComponents2D.Terminals | DimensionComponents2D.TextFrame);
			element.Polyline = new Polyline2D(new Vector2(0, 1), new Vector2(1, 1), new Vector2(3, 2));
			var bench = new ElementBench(element);

			var bounds = bench.Bounds();
			Assert.Equal(3, bounds.Size.X, 9);
			Assert.Equal(1, bounds.Size.Y, 9);
			Assert.True(bench.Hits(2, 1.5));
			Assert.False(bench.Hits(2, 1));
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 2), bench.Get<LeaderDimension2DElement>().Polyline.Points[0]);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new Vector2(8, 6), bench.Get<LeaderDimension2DElement>().Polyline.Points[2]);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(3, 2), bench.Get<LeaderDimension2DElement>().Polyline.Points[2]);
			// One tracker a point, and one at the middle of each edge but the first (the leader to the point).
			Assert.Equal(4, bench.Trackers().Count);
		}

		[Fact]
		public void EditDimensionElementKeepsTheDimensionItIsMadeFrom()
		{
			var dimension = new LineEditDimension(DimensionPurpose.Length, "width", 4, false, false, 7,
				new Line2D(new Vector2(0, 0), new Vector2(4, 0)), new Vector2(1, 0), 4, new Vector2(0, 1));
			var element = EditDimension2DElement.CreateFromDimension(dimension);
			var documentator = new DebuggeeDocumentator();
			element.OutputDebugDocument(documentator);
			Assert.Contains("label: width", documentator.ToString());
		}
	}
}
