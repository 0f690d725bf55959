using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The 2D standard elements placed at a point (037): markers and dots, made by their factories and
	/// put in a model.
	/// </summary>
	public class PointFamilyTests
	{
		[Fact]
		public void MarkerKeepsItsSizeInPaperUnitsAndMovesItsPoint()
		{
			var element = (Marker2DElement)Marker2DElementFactory.Instance.CreateElement();
			element.Point = new Vector2(3, 4);
			element.Size = 2;
			var bench = new ElementBench(element);

			var bounds = bench.Bounds();
			Assert.True(bounds.Size.X >= 2);
			Assert.Equal(3, bounds.Center.X, 9);
			// The marker is hit at its point.
			Assert.True(bench.Hits(3.05, 4));
			Assert.False(bench.Hits(4, 4));

			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(4, 5), bench.Get<Marker2DElement>().Point);
			// Scaling moves the point but keeps the marker's size.
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new Vector2(8, 10), bench.Get<Marker2DElement>().Point);
			Assert.Equal(2, bench.Get<Marker2DElement>().Size, 9);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(3, 4), bench.Get<Marker2DElement>().Point);
			Assert.NotEmpty(bench.Trackers());
		}

		[Fact]
		public void DotIsAPointThatMoves()
		{
			var element = (Dot2DElement)Dot2DElementFactory.Instance.CreateElement();
			element.Point = new Vector2(1, 1);
			var bench = new ElementBench(element);

			Assert.Equal(1, bench.Bounds().Center.X, 9);
			Assert.True(bench.Hits(1, 1));
			Assert.True(bench.Translate(2, 0));
			Assert.Equal(new Vector2(3, 1), bench.Get<Dot2DElement>().Point);
			Assert.True(bench.Hits(3, 1));
			Assert.NotEmpty(bench.Trackers());
		}
	}
}
