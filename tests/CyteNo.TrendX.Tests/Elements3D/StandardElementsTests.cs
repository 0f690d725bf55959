using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements3D
{
	/// <summary>
	/// 036's elements, which the views and commands make at run time (assistant bounds, trackers) or
	/// which hand out their children (composite), made by their factories and put in a model.
	/// </summary>
	public class StandardElementsTests
	{
		private static Rect3D? Bounds(Model model, View view, ElementIterator iterator)
		{
			var operation = new GetBoundsElementOperation(model, view, ElementBoundsType.Element);
			iterator.Operate(operation);
			return operation.ResultBounds;
		}

		[Fact]
		public void AssistantBoundsAreItsBoxAndAreHitInsideItInA3DView()
		{
			var model = new Model();
			var view = new View3D();
			view.Camera = new OrthogonalCamera3D(new Vector3(0, 0, 10), 0, -System.Math.PI / 2, new Vector2(20, 20));
			view.DeviceSize = new Vector2(200, 200);
			model.Views.Add(view);
			var bounds = (AssistantBoundsElement)AssistantBoundsElementFactory.Instance.CreateElement();
			bounds.Rect = new Rect3D(0, 0, 0, 4, 2, 1);
			var iterator = Elements3DTests.Add(model, bounds);
			Assert.Equal(bounds.Rect.ToString(), Bounds(model, view, iterator).Value.ToString());

			var screen = (Vector2)view.TransformPositionViewToDevice(new Vector3(2, 1, 1)).Value;
			screen.TransformPoint(view.DeviceToScreenMatrix);
			var hit = new HitTestElementOperation(view, new PointHitTestParameter(screen, 0.01) { TestsFill = true });
			iterator.Operate(hit);
			Assert.True(hit.IsMatched);
			Assert.False(iterator.Operate(new TranslateElementOperation(new Vector3(1, 0, 0))));
		}

		[Fact]
		public void TrackersAreBoundedByTheirPointsAndIn2DByTheirImagesToo()
		{
			var model = new Model();
			var trackers = (TrackersElement)TrackersElementFactory.Instance.CreateElement();
			trackers.Trackers = new[] {
				new Tracker(TrackerType.Point, new Vector3(0, 0, 0), 0, true),
				new Tracker(TrackerType.Point, new Vector3(4, 2, 1), 1, true),
			};
			var iterator = Elements3DTests.Add(model, trackers);
			Assert.Equal(new Rect3D(0, 0, 0, 4, 2, 1).ToString(), Bounds(model, null, iterator).Value.ToString());

			var view = new View2D();
			view.Camera = new Camera2D(new Vector2(0, 0), 0, new Vector2(20, 20));
			view.DeviceSize = new Vector2(100, 100);
			model.Views.Add(view);
			var inflation = TrackersElement.TrackerSizeInDevice * view.DeviceToSectionScaling / 2 * System.Math.Sqrt(2);
			var rect = Bounds(model, view, iterator).Value;
			Assert.Equal(-inflation, rect.Origin.X, 6);
			Assert.Equal(4 + 2 * inflation, rect.Size.X, 6);
		}

		[Fact]
		public void CompositeHandsItselfOrItsCopyToADisassembly()
		{
			var model = new Model();
			var composite = CompositeElementFactory.Instance.CreateElement();
			var iterator = Elements3DTests.Add(model, composite);

			var same = new DisassembleElementOperation(false);
			Assert.True(iterator.Operate(same));
			Assert.Same(composite, Assert.Single(same.Elements));
			var copy = new DisassembleElementOperation(true);
			iterator.Operate(copy);
			var copied = Assert.Single(copy.Elements);
			Assert.NotSame(composite, copied);
			Assert.Same(CompositeElementFactory.Instance, copied.Factory);
		}
		[Fact]
		public void GroupGivesItsLayerToItsChildrenAndANamedGroupLoadsBackByItsFactoryName()
		{
			var model = new Model();
			var group = (NamedGroupElement)NamedGroupElementFactory.Instance.CreateElement();
			group.Name = "doors";
			group.Uniform = ElementUniform.Layer;
			group.Header.Layer = 7;
			var iterator = Elements3DTests.Add(model, group);
			var child = iterator.Clone();
			var member = CompositeElementFactory.Instance.CreateElement();
			member.Header.Layer = 2;
			child.Insert(member, ElementRelationship.Children);
			Assert.Equal(7u, child.ActualLayer);
			group.Uniform = ElementUniform.None;
			Assert.Equal(2u, child.ActualLayer);

			var loaded = Elements3DTests.Load(Elements3DTests.Save(model));
			Assert.Equal("doors", Assert.IsType<NamedGroupElement>(Elements3DTests.First(loaded)).Name);
		}
	}
}
