using System.IO;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// Sections with their coordinate systems and sheets, the sheet's sizes and the bounds of the
	/// geometry query.
	/// </summary>
	public class SectionTests
	{
		[Fact]
		public void SectionKnowsItsKeyAndModelAndTellsOfItsCoordinateSystem()
		{
			var model = new Model();
			var section = new Section();
			model.SectionMap[4] = section;
			model.RootSectionKey = 4;
			Assert.Same(section, model.RootSection);
			Assert.Equal(4u, section.Key);
			Assert.Same(model, section.Model);

			int changes = 0;
			section.CoordinateSystemChanged += (sender, e) => changes++;
			model.BeginEdit("move");
			section.CoordinateSystem = new CoordinateSystem3D(new Vector3(0, 0, 3), Vector3.One);
			model.EndEdit();
			Assert.Equal(1, changes);
			model.UndoManager.Undo();
			Assert.Equal(Vector3.Zero, section.CoordinateSystem.Origin);
			Assert.Equal(2, changes);
			Assert.Throws<System.InvalidOperationException>(() => new Section().Key);
		}

		[Fact]
		public void SectionsAndTheirSheetsGoThroughTheDocument()
		{
			var model = new Model();
			var sheet = new Sheet { StandardSize = StandardSheetSize.Free, FreeSize = new Vector2(100, 50), Orientation = SheetOrientation.Portrait, LeftMargin = 5, TopMargin = 7, Clips = true };
			model.SectionMap[1] = new Section { CoordinateSystem = new CoordinateSystem3D(new Vector3(1, 2, 3), new Vector3(2, 2, 2)), Sheet = sheet };
			model.SectionMap[2] = new Section();
			model.RootSectionKey = 1;

			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
			var loaded = new Model();
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString()))) {
				reader.Read();
				new DocumentLoader(new ModelSerializer(loaded)).Load(reader);
			}

			Assert.Equal(1u, loaded.RootSectionKey);
			Section section = loaded.RootSection;
			Assert.Equal(new Vector3(1, 2, 3), section.CoordinateSystem.Origin);
			Assert.Equal(new Vector3(2, 2, 2), section.CoordinateSystem.Scaling);
			Assert.Equal(StandardSheetSize.Free, section.Sheet.StandardSize);
			Assert.Equal(new Vector2(100, 50), section.Sheet.Size);
			Assert.Equal(5.0, section.Sheet.LeftMargin);
			Assert.Equal(7.0, section.Sheet.TopMargin);
			Assert.True(section.Sheet.Clips);
			Assert.Equal(SheetOrientation.Landscape, loaded.SectionMap[2].Sheet.Orientation);
			Assert.Equal(StandardSheetSize.A3, loaded.SectionMap[2].Sheet.StandardSize);
		}

		[Fact]
		public void StandardSheetLiesWithItsLongSideAcrossInLandscape()
		{
			Assert.Equal(new Vector2(420, 297), Sheet.GetSheetSize(StandardSheetSize.A3, Vector2.Zero, SheetOrientation.Landscape));
			Assert.Equal(new Vector2(257, 364), Sheet.GetSheetSize(StandardSheetSize.B4, Vector2.Zero, SheetOrientation.Portrait));
			Assert.Equal(new Vector2(30, 40), Sheet.GetSheetSize(StandardSheetSize.Free, new Vector2(30, 40), SheetOrientation.Landscape));
			var copy = new Sheet().Clone();
			copy.Orientation = SheetOrientation.Portrait;
			Assert.Equal(new Vector2(297, 420), copy.Size);
		}

		[Fact]
		public void BoundsAreInTheEffectiveAreaOnlyWhereTheSectionPlacesThem()
		{
			var model = new Model();
			model.EffectiveArea = new Rect3D(new Vector3(0, 0, -1), new Vector3(100, 100, 2));
			model.SectionMap[0] = new Section();
			model.SectionMap[1] = new Section { CoordinateSystem = new CoordinateSystem3D(new Vector3(90, 0, 0), Vector3.One) };
			var bounds = new Rect2D(new Vector2(10, 10), new Vector2(20, 20));
			Assert.True(model.BoundsAreInEffectiveArea(null, bounds));
			Assert.False(model.BoundsAreInEffectiveArea(1, bounds));
			Assert.False(model.BoundsAreInEffectiveArea(0, new Rect2D(new Vector2(-5, 10), new Vector2(20, 20))));
		}

		[Fact]
		public void PrintRectLiesInsideTheMargins()
		{
			var sheet = new Sheet { StandardSize = StandardSheetSize.A4, Orientation = SheetOrientation.Portrait, Origin = new Vector2(100, 0), LeftMargin = 10, RightMargin = 5, BottomMargin = 20, TopMargin = 7 };
			Assert.Equal(new Rect2D(new Vector2(100, 0), new Vector2(210, 297)), sheet.ContentSheetRect);
			Assert.Equal(new Rect2D(new Vector2(110, 20), new Vector2(195, 270)), sheet.ContentPrintRect);
		}

		[Fact]
		public void QueryBoundsGrowFromEmptyAndCompareByContainmentAndOverlap()
		{
			GeometryQueryBounds bounds = GeometryQueryBounds.Unite(GeometryQueryBounds.Empty, new Vector3(0, 0, 0));
			bounds = GeometryQueryBounds.Unite(bounds, new Vector3(10, 10, 10));
			var inner = new GeometryQueryBounds(new Vector3(2, 2, 2), new Vector3(1, 1, 1));
			var across = new GeometryQueryBounds(new Vector3(9, 9, 9), new Vector3(5, 5, 5));
			var apart = new GeometryQueryBounds(new Vector3(11, 0, 0), new Vector3(1, 1, 1));
			Assert.True(bounds.Contains(inner));
			Assert.False(bounds.Contains(across));
			Assert.True(bounds.IntersectsWith(across));
			Assert.False(bounds.IntersectsWith(apart));
			Assert.False(GeometryQueryBounds.Empty.IntersectsWith(bounds));
			Assert.Equal(bounds.Size, GeometryQueryBounds.Unite(bounds, GeometryQueryBounds.Empty).Size);
		}
	}
}
