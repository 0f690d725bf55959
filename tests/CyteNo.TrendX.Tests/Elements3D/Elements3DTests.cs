using System.IO;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;
using Xunit;

namespace CyteNo.TrendX.Tests.Elements3D
{
	/// <summary>
	/// The standard 3D elements (038) made by their factories, put in a model and operated on through
	/// the model's iterator, as the commands and the document loader reach them.
	/// </summary>
	public class Elements3DTests
	{
		private static readonly Vector3[] square = { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(0, 1, 0) };

		internal static ElementIterator Add(Model model, Element element)
		{
			var iterator = new ElementIterator(model.ElementBlocks.Main);
			iterator.Insert(element, ElementRelationship.Children);
			return iterator;
		}

		private static Rect3D? Bounds(Model model, ElementIterator iterator)
		{
			var operation = new GetBoundsElementOperation(model, null, ElementBoundsType.Element);
			iterator.Operate(operation);
			return operation.ResultBounds;
		}

		private static void AssertRect(Rect3D expected, Rect3D? actual)
		{
			Assert.True(actual.HasValue);
			Assert.Equal(expected.ToString(), actual.Value.ToString());
		}

		private static Tracker[] Trackers(ElementIterator iterator)
		{
			var operation = new GetTrackersElementOperation();
			iterator.Operate(operation);
			return operation.Trackers.ToArray();
		}

		internal static string Save(Model model)
		{
			var text = new StringWriter();
			using (var writer = XmlWriter.Create(text)) {
				writer.WriteStartDocument();
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
				writer.WriteEndDocument();
			}
			return text.ToString();
		}

		internal static Model Load(string xml)
		{
			var model = new Model();
			using (var reader = XmlReader.Create(new StringReader(xml))) {
				reader.Read();
				new DocumentLoader(new ModelSerializer(model)).Load(reader);
			}
			return model;
		}

		internal static Element First(Model model)
		{
			var iterator = new ElementIterator(model.ElementBlocks.Main);
			Assert.True(iterator.SeekNext());
			return iterator.Element;
		}

		[Fact]
		public void MeshIsBoundedMovedScaledAndTrackedByItsPoints()
		{
			var model = new Model();
			var mesh = (Mesh3DElement)Mesh3DElementFactory.Instance.CreateElement();
			mesh.Mesh = new Mesh3D((Vector3[])square.Clone(), null, null, new uint[] { 0, 1, 2, 0, 2, 3 });
			var iterator = Add(model, mesh);
			AssertRect(new Rect3D(0, 0, 0, 2, 1, 0), Bounds(model, iterator));

			Assert.True(iterator.Operate(new TranslateElementOperation(new Vector3(1, 2, 3))));
			AssertRect(new Rect3D(1, 2, 3, 2, 1, 0), Bounds(model, iterator));
			Assert.True(iterator.Operate(new ScaleElementOperation(new Vector3(2, 2, 2), new Vector3(1, 2, 3))));
			AssertRect(new Rect3D(1, 2, 3, 4, 2, 0), Bounds(model, iterator));

			var trackers = Trackers(iterator);
			Assert.Equal(new uint[] { 0, 1, 2, 3 }, trackers.Select(t => t.Tag));
			Assert.Equal(new Vector3(5, 4, 3), trackers[2].Point);
			Assert.True(iterator.Operate(new TrackElementOperation(trackers[2], new Vector3(0, 0, 1), false)));
			Assert.Equal(new Vector3(5, 4, 4), mesh.Mesh.Points[2]);
		}
		private static View3D TopView(Model model)
		{
			var view = new View3D();
			view.Camera = new OrthogonalCamera3D(new Vector3(0, 0, 10), 0, -System.Math.PI / 2, new Vector2(20, 20));
			view.DeviceSize = new Vector2(200, 200);
			model.Views.Add(view);
			return view;
		}

		/// <summary>A hit test at a point of the section, as the 3D camera makes one from a device point.</summary>
		private static HitTestElementOperation PointHitTest(View3D view, Vector3 point, double range)
		{
			return new HitTestElementOperation(view, new PointHitTestParameter(ToScreen(view, point), range) { TestsFill = true });
		}

		[Fact]
		public void MeshIsHitOnItsFaceInA3DView()
		{
			var model = new Model();
			var view = TopView(model);
			var mesh = (Mesh3DElement)Mesh3DElementFactory.Instance.CreateElement();
			mesh.Mesh = new Mesh3D((Vector3[])square.Clone(), null, null, new uint[] { 0, 1, 2, 0, 2, 3 });
			var iterator = Add(model, mesh);

			var inside = PointHitTest(view, new Vector3(1.5, 0.5, 0), 0.01);
			iterator.Operate(inside);
			Assert.True(inside.IsMatched);
			Assert.InRange(inside.MaxDepth, 0.0, 1.0);
			var outside = PointHitTest(view, new Vector3(3, 3, 0), 0.01);
			iterator.Operate(outside);
			Assert.False(outside.IsMatched);
		}
		[Fact]
		public void CuboidIsTrackedByItsCornersAndLoadsBackByItsFactoryName()
		{
			var model = new Model();
			var cuboid = (Cuboid3DElement)Cuboid3DElementFactory.Instance.CreateElement();
			cuboid.Rect = new Rect3D(0, 0, 0, 1, 2, 3);
			cuboid.Material = new SolidMaterial(0xff102030);
			cuboid.MaterialMap = Cuboid3DMaterialMap.AxisZ;
			var iterator = Add(model, cuboid);
			AssertRect(new Rect3D(0, 0, 0, 1, 2, 3), Bounds(model, iterator));

			Assert.True(iterator.Operate(new TranslateElementOperation(new Vector3(1, 1, 1))));
			Assert.True(iterator.Operate(new ScaleElementOperation(new Vector3(2, 2, 2), new Vector3(1, 1, 1))));
			AssertRect(new Rect3D(1, 1, 1, 2, 4, 6), Bounds(model, iterator));

			var trackers = Trackers(iterator);
			Assert.Equal(8, trackers.Length);
			Assert.Equal(new Vector3(3, 5, 7), trackers[7].Point);
			// Dragging the far corner grows the box; dragging the near corner past the far side turns it over.
			iterator.Operate(new TrackElementOperation(trackers[7], new Vector3(1, 1, 1), false));
			AssertRect(new Rect3D(1, 1, 1, 3, 5, 7), Bounds(model, iterator));
			iterator.Operate(new TrackElementOperation(trackers[0], new Vector3(0, 0, 9), false));
			AssertRect(new Rect3D(1, 1, 8, 3, 5, 2), Bounds(model, iterator));

			var loaded = (Cuboid3DElement)First(Load(Save(model)));
			Assert.Same(Cuboid3DElementFactory.Instance, loaded.Factory);
			Assert.Equal(cuboid.Rect.ToString(), loaded.Rect.ToString());
			Assert.Equal(Cuboid3DMaterialMap.AxisZ, loaded.MaterialMap);
			Assert.Equal(0xff102030u, ((SolidMaterial)loaded.Material).Color);
		}

		[Fact]
		public void LinesAreHitNearASegmentAndMoveWithTheirPoints()
		{
			var model = new Model();
			var view = TopView(model);
			var lines = (Lines3DElement)Lines3DElementFactory.Instance.CreateElement();
			lines.Lines = new Lines3D((Vector3[])square.Clone(), new uint[] { 0, 1, 2, 3 });
			var iterator = Add(model, lines);
			AssertRect(new Rect3D(0, 0, 0, 2, 1, 0), Bounds(model, iterator));

			var near = PointHitTest(view, new Vector3(1, 0, 0), 0.1);
			iterator.Operate(near);
			Assert.True(near.IsMatched);
			var between = PointHitTest(view, new Vector3(1, 0.5, 0), 0.1);
			iterator.Operate(between);
			Assert.False(between.IsMatched);

			iterator.Operate(new TranslateElementOperation(new Vector3(0, 0, 5)));
			iterator.Operate(new ScaleElementOperation(new Vector3(3, 3, 1), new Vector3(0, 0, 5)));
			AssertRect(new Rect3D(0, 0, 5, 6, 3, 0), Bounds(model, iterator));
			Assert.Empty(Trackers(iterator));
		}

		[Fact]
		public void PolylineAnswersBoundsButNotMoves()
		{
			var model = new Model();
			var polyline = (Polyline3DElement)Polyline3DElementFactory.Instance.CreateElement();
			polyline.Polyline = new Polyline3D(new Vector3(0, 0, 0), new Vector3(1, 2, 3));
			var iterator = Add(model, polyline);
			AssertRect(new Rect3D(0, 0, 0, 1, 2, 3), Bounds(model, iterator));
			Assert.False(iterator.Operate(new TranslateElementOperation(new Vector3(1, 0, 0))));
			Assert.Empty(Trackers(iterator));
		}

		[Fact]
		public void CompoundMeshNumbersItsTrackersAcrossItsMeshes()
		{
			var model = new Model();
			var compound = (CompoundMesh3DElement)CompoundMesh3DElementFactory.Instance.CreateElement();
			var triangle = new uint[] { 0, 1, 2 };
			compound.Meshes = new[] {
				new Mesh3D(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) }, null, null, triangle),
				new Mesh3D(new[] { new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(0, 1, 1) }, null, null, triangle),
			};
			compound.Materials = new Material[] { new SolidMaterial(0xff000000), null };
			var iterator = Add(model, compound);
			AssertRect(new Rect3D(0, 0, 0, 1, 1, 1), Bounds(model, iterator));

			var trackers = Trackers(iterator);
			Assert.Equal(6, trackers.Length);
			iterator.Operate(new TrackElementOperation(trackers[4], new Vector3(0, 0, 1), false));
			Assert.Equal(new Vector3(1, 0, 2), compound.Meshes[1].Points[1]);

			iterator.Operate(new TranslateElementOperation(new Vector3(-1, 0, 0)));
			AssertRect(new Rect3D(-1, 0, 0, 1, 1, 2), Bounds(model, iterator));
			var materials = new System.Collections.Generic.List<Material>();
			iterator.Operate(new GetMaterial3DElementOperation(materials, false));
			Assert.Equal(0xff000000u, ((SolidMaterial)Assert.Single(materials)).Color);
		}

		[Fact]
		public void AnimationMeshRebuildsItsMeshesFromItsMovedSource()
		{
			var model = new Model();
			var animation = (AnimationMesh3DElement)AnimationMesh3DElementFactory.Instance.CreateElement();
			var source = new Mesh3D((Vector3[])square.Clone(), null, null, new uint[] { 0, 1, 2, 0, 2, 3 });
			animation.SourceMeshes = new AnimationMesh3DNode("root", Matrix4.Identity, new Material[] { new SolidMaterial(0xff000000) }, new[] { source });
			var iterator = Add(model, animation);

			Assert.True(iterator.Operate(new TranslateElementOperation(new Vector3(0, 0, 2))));
			AssertRect(new Rect3D(0, 0, 2, 2, 1, 0), Bounds(model, iterator));
			Assert.True(iterator.Operate(new ScaleElementOperation(new Vector3(2, 2, 2), new Vector3(0, 0, 2))));
			AssertRect(new Rect3D(0, 0, 2, 4, 2, 0), Bounds(model, iterator));
			Assert.NotEmpty(Trackers(iterator));
		}

		[Fact]
		public void AnimationMeshMadeByItsFactoryClonesAndSavesBeforeItHasASource()
		{
			var model = new Model();
			var animation = (AnimationMesh3DElement)AnimationMesh3DElementFactory.Instance.CreateElement();
			Assert.NotNull(((AnimationMesh3DElement)animation.Clone()).SourceMeshes);
			Add(model, animation);
			Assert.Contains("SourceMeshes", Save(model));
		}

		[Fact]
		public void CoordinateSystemMovesItselfAndCarriesItsChildren()
		{
			var model = new Model();
			var system = (CoordinateSystem3DElement)CoordinateSystem3DElementFactory.Instance.CreateElement();
			var iterator = Add(model, system);
			var mesh = (Mesh3DElement)Mesh3DElementFactory.Instance.CreateElement();
			mesh.Mesh = new Mesh3D((Vector3[])square.Clone(), null, null, new uint[] { 0, 1, 2, 0, 2, 3 });
			var child = iterator.Clone();
			child.Insert(mesh, ElementRelationship.Children);

			var all = new ElementIterator(model.ElementBlocks.Main);
			Assert.True(all.Operate(new TranslateElementOperation(new Vector3(10, 0, 0))));
			Assert.Equal(new Vector3(10, 0, 0), system.CoordinateSystem.Origin);
			Assert.Equal(new Vector3(2, 1, 0), mesh.Mesh.Points[2]);
			all.OperationUnit = ElementOperationUnit.Block;
			AssertRect(new Rect3D(10, 0, 0, 2, 1, 0), Bounds(model, child));
		}

		[Fact]
		public void ClipAreaTakesItsBoundsAndPlanesFromItsView()
		{
			var model = new Model();
			var view = TopView(model);
			var clip = (ClipAreaElement)ClipAreaElementFactory.Instance.CreateElement();
			clip.Planes = new[] { Plane3D.FromPointNormal(new Vector3(0, 0, 1), Vector3.UnitZ) };
			var iterator = Add(model, clip);
			clip.UpdateEnvironment(view, new Rect3D(0, 0, 0, 4, 2, 2));
			AssertRect(new Rect3D(0, 0, 0, 4, 2, 2), Bounds(model, iterator));
			var description = Assert.Single(clip.PlaneDescriptions);
			Assert.Equal(new Vector2(4, 2), new Vector2(System.Math.Abs(description.Size.X), System.Math.Abs(description.Size.Y)));
		}
		private static Vector2 ToScreen(View3D view, Vector3 point)
		{
			var screen = (Vector2)view.TransformPositionViewToDevice(point).Value;
			screen.TransformPoint(view.DeviceToScreenMatrix);
			return screen;
		}

		[Fact]
		public void CuboidIsInsideARegionAroundItAndTouchedByOneOverlappingIt()
		{
			var model = new Model();
			var view = TopView(model);
			var cuboid = (Cuboid3DElement)Cuboid3DElementFactory.Instance.CreateElement();
			cuboid.Rect = new Rect3D(0, 0, 0, 2, 2, 1);
			var iterator = Add(model, cuboid);
			var around = new Math.Geometry2D.Rect2D(ToScreen(view, new Vector3(-1, -1, 0)), ToScreen(view, new Vector3(3, 3, 0)) - ToScreen(view, new Vector3(-1, -1, 0)));
			var half = new Math.Geometry2D.Rect2D(ToScreen(view, new Vector3(1, -1, 0)), ToScreen(view, new Vector3(3, 3, 0)) - ToScreen(view, new Vector3(1, -1, 0)));
			around.Regulate();
			half.Regulate();

			var inAround = new HitTestElementOperation(view, new RotatedRectInHitTestParameter(new Math.Geometry2D.RotatedRect2D(around)));
			iterator.Operate(inAround);
			Assert.True(inAround.IsMatched);
			var inHalf = new HitTestElementOperation(view, new RotatedRectInHitTestParameter(new Math.Geometry2D.RotatedRect2D(half)));
			iterator.Operate(inHalf);
			Assert.False(inHalf.IsMatched);
			var touchHalf = new HitTestElementOperation(view, new RotatedRectTouchHitTestParameter(new Math.Geometry2D.RotatedRect2D(half)));
			iterator.Operate(touchHalf);
			Assert.True(touchHalf.IsMatched);
		}
	}
}
