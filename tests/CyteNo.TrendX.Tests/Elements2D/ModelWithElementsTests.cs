using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// A model of standard 2D elements (037) as the commands walk it: its main block iterated through
	/// the filters of layers and selection, and an operation on every element the filter lets through,
	/// undone and redone as one edit.
	/// </summary>
	public class ModelWithElementsTests
	{
		private static Line2DElement Line(uint layer, double y)
		{
			var line = (Line2DElement)Line2DElementFactory.Instance.CreateElement();
			line.Header = new ElementHeader { Layer = layer };
			line.Line = new Line2D(new Vector2(0, y), new Vector2(10, 0));
			return line;
		}

		private static List<double> Walk(Model model, ElementIteratorFilter filter)
		{
			var ys = new List<double>();
			var iterator = new ElementIterator(model.ElementBlocks.Main) { Filter = filter };
			while (iterator.SeekNext())
				ys.Add(((Line2DElement)iterator.Element).Line.Origin.Y);
			return ys;
		}

		[Fact]
		public void FiltersPassTheElementsOfVisibleLayersAndTheSelectionToAnOperation()
		{
			var model = new Model();
			model.LayerMap.Add(1, new LayerItem());
			model.LayerMap.Add(2, new LayerItem());
			var iterator = new ElementIterator(model.ElementBlocks.Main);
			iterator.Insert(Line(1, 0), ElementRelationship.Children);
			iterator.Insert(Line(2, 1), ElementRelationship.Next);
			iterator.Insert(Line(1, 2), ElementRelationship.Next);
			iterator.Select(true);

			Assert.Equal(new[] { 0.0, 1.0, 2.0 }, Walk(model, ElementIteratorFilter.None));
			model.LayerMap[2].IsVisible = false;
			Assert.Equal(new[] { 0.0, 2.0 }, Walk(model, ElementIteratorFilter.LayerVisible));
			Assert.Equal(new[] { 2.0 }, Walk(model, ElementIteratorFilter.SelectedOnly));

			// From the block's root, an operation reaches every element the filter lets through.
			var visible = new ElementIterator(model.ElementBlocks.Main) { Filter = ElementIteratorFilter.LayerVisible };
			model.BeginEdit("move");
			Assert.True(visible.Operate(new TranslateElementOperation(new Vector3(0, 10, 0))));
			model.EndEdit();
			Assert.Equal(new[] { 10.0, 1.0, 12.0 }, Walk(model, ElementIteratorFilter.None));

			model.UndoManager.Undo();
			Assert.Equal(new[] { 0.0, 1.0, 2.0 }, Walk(model, ElementIteratorFilter.None));
			model.UndoManager.Redo();
			Assert.Equal(new[] { 10.0, 1.0, 12.0 }, Walk(model, ElementIteratorFilter.None));
			Assert.Equal(new[] { 12.0 }, Walk(model, ElementIteratorFilter.SelectedOnly));
		}
	}
}
