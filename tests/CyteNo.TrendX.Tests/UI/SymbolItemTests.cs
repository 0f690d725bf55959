using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.UI
{
	/// <summary>
	/// A symbol's elements bounds (SymbolItem.GetElementBounds), by which the symbol materials and the
	/// ArenaX 2D exporter size and centre a symbol.
	/// </summary>
	public class SymbolItemTests
	{
		/// <summary>An element that answers the bounds operation with a fixed rectangle.</summary>
		private sealed class BoxElement : Element
		{
			private readonly Rect2D box;

			public BoxElement(Rect2D box) : base(ReferenceMapTests.SymbolUseElementFactory.Instance)
			{
				this.box = box;
			}

			protected override Element CloneCore()
			{
				return new BoxElement(this.box);
			}

			protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
			{
				var bounds = operation as GetBoundsElementOperation;
				if (bounds == null)
					return base.OperateCore(operation, modifier);
				bounds.SetBounds(this.box, ElementBoundsPurpose.All);
				return true;
			}
		}

		[Fact]
		public void BoundsUniteTheSymbolsElementsAndAreEmptyWithoutThem()
		{
			var model = new Model();
			uint key = model.SymbolMap.Add(new SymbolItem { Name = "mark" });
			uint empty = model.SymbolMap.Add(new SymbolItem { Name = "empty" });
			ElementIterator first = model.SymbolMap.GetElementsRoot(key).Clone();
			first.Insert(new BoxElement(new Rect2D(0, 0, 2, 1)), ElementRelationship.Children);
			first.Clone().Insert(new BoxElement(new Rect2D(-1, 3, 1, 1)), ElementRelationship.Children);
			// an element of the symbol block outside the symbol's root is not in its bounds
			new ElementIterator(model.ElementBlocks.Symbol).Insert(new BoxElement(new Rect2D(50, 50, 1, 1)), ElementRelationship.Children);

			Rect2D bounds = model.SymbolMap[key].GetElementBounds(key);

			Assert.Equal(new Rect2D(-1, 0, 3, 4), bounds);
			Assert.True(model.SymbolMap[empty].GetElementBounds(empty).IsEmpty);
		}
	}
}
