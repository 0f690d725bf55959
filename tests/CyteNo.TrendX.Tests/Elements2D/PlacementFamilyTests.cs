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
	/// The 2D standard symbols, clothoids, figures, parts and images (037), made by their factories and
	/// put in a model.
	/// </summary>
	public class PlacementFamilyTests
	{
		[Fact]
		public void SymbolIsPlacedByItsPoint()
		{
			var symbol = (Symbol2DElement)Symbol2DElementFactory.Instance.CreateElement();
			symbol.Point = new Vector2(2, 2);
			symbol.Scale = 1;
			var bench = new ElementBench(symbol);
			// Its point is given once for hit tests and figures, once for every other purpose.
			Assert.Equal(new Vector3(2, 2, 0), bench.Bounds().Origin);
			Assert.True(bench.Translate(1, 0));
			Assert.Equal(new Vector2(3, 2), bench.Get<Symbol2DElement>().Point);
			bench.Undo();
			Assert.Equal(new Vector2(2, 2), bench.Get<Symbol2DElement>().Point);
		}

		[Fact]
		public void ImageMovesAndScalesItsAlignmentRect()
		{
			// No hit test: it measures the image's rect through a WPF bitmap, which Mono lacks.
			var image = (Image2DElement)Image2DElementFactory.Instance.CreateElement();
			image.AlignmentRect = new RotatedRect2D(new Vector2(0, 0), new Vector2(4, 2), 0);
			var bench = new ElementBench(image);
			Assert.Equal(4, bench.Bounds().Size.X, 9);
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 1), bench.Get<Image2DElement>().AlignmentRect.Origin);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new Vector2(8, 4), bench.Get<Image2DElement>().AlignmentRect.Size);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(4, 2), bench.Get<Image2DElement>().AlignmentRect.Size);
			Assert.Equal(10, bench.Trackers().Count);
		}

		[Fact]
		public void ClothoidTakesItsPensAndFigureItsChildrenIntoItsCoordinateSystem()
		{
			var clothoid = (Clothoid2DElement)Clothoid2DElementFactory.Instance.CreateElement();
			var bench = new ElementBench(clothoid);
			Assert.True(bench.Edit("pen", new SetPenElementOperation(2u, null, 5u)));
			Assert.Equal(2u, bench.Get<Clothoid2DElement>().PenThickness);
			Assert.Equal(5u, bench.Get<Clothoid2DElement>().PenColor);
			bench.Undo();
			Assert.Equal(0u, bench.Get<Clothoid2DElement>().PenThickness);

			var figure = (Figure2DElement)Figure2DElementFactory.Instance.CreateElement();
			figure.CoordinateSystem = new CoordinateSystem2D(new Vector2(10, 0), 0, 1);
			bench = new ElementBench(figure);
			var line = (Line2DElement)Line2DElementFactory.Instance.CreateElement();
			line.Line = new Line2D(new Vector2(0, 0), new Vector2(1, 0));
			var child = bench.Iterator.Clone();
			child.Insert(line, ElementRelationship.Children);
			// The line lies at the figure's origin, 10 to the right in the section.
			var bounds = new GetBoundsElementOperation(bench.Model, bench.View, ElementBoundsType.Element);
			child.Operate(bounds);
			Assert.Equal(10, bounds.ResultBounds.Value.Origin.X, 9);
		}

		[Fact]
		public void PartPlacesTheCopiedPartElementsInItsCoordinateSystem()
		{
			var model = new Model();
			uint key = model.PartMap.Add(new PartItem { Name = "door" });
			var line = (Line2DElement)Line2DElementFactory.Instance.CreateElement();
			line.Line = new Line2D(new Vector2(0, 0), new Vector2(1, 0));
			model.PartMap.GetElementsRoot(key).Insert(line, ElementRelationship.Children);

			var part = (Part2DElement)Part2DElementFactory.Instance.CreateElement();
			part.Key = key;
			part.CoordinateSystem = new CoordinateSystem2D(new Vector2(0, 5), AngleType.Pi / 2, 2);
			var iterator = new ElementIterator(model.ElementBlocks.Main);
			iterator.Insert(part, ElementRelationship.Children);
			model.PartMap.CopyElements(key, iterator, ElementRelationship.Children);

			Assert.Contains(key, model.PartMap.GetKeys());
			var child = iterator.Clone();
			Assert.True(child.SeekNext());
			Assert.IsType<Line2DElement>(child.Element);
			// The copied line, turned a quarter and doubled, runs from (0, 5) up to (0, 7).
			var bounds = new GetBoundsElementOperation(model, null, ElementBoundsType.Element);
			child.Operate(bounds);
			Assert.Equal(0, bounds.ResultBounds.Value.Origin.X, 9);
			Assert.Equal(5, bounds.ResultBounds.Value.Origin.Y, 9);
			Assert.Equal(2, bounds.ResultBounds.Value.Size.Y, 9);
		}
	}
}
