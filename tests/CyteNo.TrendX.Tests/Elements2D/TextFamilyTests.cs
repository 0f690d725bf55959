using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// The 2D standard texts and tables (037), made by their factories and put in a model. Their glyphs
	/// are measured through WPF, which Mono lacks, so they hold no text here: what runs is their placement.
	/// </summary>
	public class TextFamilyTests
	{
		// Both share their operations; each puts back its own clone on undo.
		public static TheoryData<ElementFactory> TextFactories = new TheoryData<ElementFactory> {
			Text2DElementFactory.Instance,
			MultilineText2DElementFactory.Instance,
		};

		[Theory]
		[MemberData(nameof(TextFactories))]
		public void TextMovesItsAlignmentRectAndScalesItsFont(ElementFactory factory)
		{
			var element = (BaseText2DElement)factory.CreateElement();
			element.Font.Size = 1;
			element.AlignmentRect = new RotatedRect2D(new Vector2(0, 0), new Vector2(4, 2), 0);
			var bench = new ElementBench(element);

			var bounds = bench.Bounds();
			Assert.Equal(4, bounds.Size.X, 9);
			Assert.Equal(2, bounds.Size.Y, 9);
			// A text is hit by its glyphs, not inside its alignment rect.
			Assert.False(bench.Hits(2, 1));
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 1), bench.Get<BaseText2DElement>().AlignmentRect.Origin);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new Vector2(8, 4), bench.Get<BaseText2DElement>().AlignmentRect.Size);
			Assert.Equal(2, bench.Get<BaseText2DElement>().Font.Size, 9);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(0, 0), bench.Get<BaseText2DElement>().AlignmentRect.Origin);
			Assert.Equal(1, bench.Get<BaseText2DElement>().Font.Size, 9);
			Assert.Equal(10, bench.Trackers().Count);
		}

		[Fact]
		public void TextComponentDrawnUpwardKeepsItsTextAtItsAnchor()
		{
			// Upside down, so it is turned half a turn and its alignment mirrored to read upward.
			var rect = new RotatedRect2D(new Vector2(0, 0), new Vector2(4, 2), AngleType.Pi);
			var component = new Text2DElementComponent { Alignment = TextAlignment.TopLeft, AlignmentRect = rect, DrawsForciblyUpward = true };
			RotatedRect2D textRect = RotatedRect2D.Empty;
			var operation = new EnumeratePrimitives2DElementOperation(null, EnumeratePrimitives2DPurpose.Select, EnumeratePrimitives2DKind.Stroke,
				(o, m, primitive) => textRect = ((RotatedRectEnumeratedPrimitive2D)primitive).RotatedRect, null);

			component.EnumeratePrimitives2D(operation, null);
			var anchor = TextUtility.GetAlignmentOrigin(rect, TextAlignment.TopLeft);
			Assert.Equal(anchor.X, textRect.Origin.X, 9);
			Assert.Equal(anchor.Y, textRect.Origin.Y, 9);
		}

		[Fact]
		public void TableScalesItsRowsAndColumnsAndUndoRestoresThem()
		{
			var element = (Table2DElement)Table2DElementFactory.Instance.CreateElement();
			element.RowHeights = new[] { 1.0, 1.0 };
			element.ColumnWidths = new[] { 2.0, 2.0 };
			// Sizes without cells, as a table loaded with no stored cells has them.
			Assert.Empty(element.GetCellItems());
			element.Cells = new Table2DCell[2, 2];
			var bench = new ElementBench(element);

			var bounds = bench.Bounds();
			Assert.Equal(4, bounds.Size.X, 9);
			Assert.Equal(2, bounds.Size.Y, 9);
			Assert.True(bench.Hits(2, 0.5));
			Assert.True(bench.Translate(1, 1));
			Assert.Equal(new Vector2(1, 1), bench.Get<Table2DElement>().Origin);
			Assert.True(bench.Scale(2, 0, 0));
			Assert.Equal(new[] { 4.0, 4.0 }, bench.Get<Table2DElement>().ColumnWidths);
			Assert.Equal(new[] { 2.0, 2.0 }, bench.Get<Table2DElement>().RowHeights);
			bench.Undo();
			bench.Undo();
			Assert.Equal(new Vector2(0, 0), bench.Get<Table2DElement>().Origin);
			Assert.Equal(new[] { 2.0, 2.0 }, bench.Get<Table2DElement>().ColumnWidths);
			// A move tracker at its origin and a rotate tracker.
			Assert.Equal(2, bench.Trackers().Count);
		}
	}
}
