using System;
using System.IO;
using System.Reflection;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D;
using Xunit;

namespace CyteNo.TrendX.Tests.FileConverters
{
	/// <summary>
	/// The ArenaX 2D exporter (039) on a model with a line, set up as 012's model and producer set it up.
	/// The export stops at the description, whose fixed-length fields it looks up by names that the part
	/// hides: the failure comes out as a format error, with no file left and no warning recorded. The
	/// tables and element records that follow it don't run under Mono (the exporter's cached method
	/// groups include one of a WPF type, and its element table reads the background's WPF colour).
	/// </summary>
	public class ArenaX2DModelExporterTests
	{
		[Fact]
		public void ExportStopsAtTheDescriptionAndLeavesNoFile()
		{
			var model = new Model();
			model.SectionMap[0u] = new Section();
			model.ApplicationInformation.Name = "TrendX";
			var line = (Line2DElement)Line2DElementFactory.Instance.CreateElement();
			line.Line = new Line2D(new Vector2(0, 0), new Vector2(10, 0));
			new ElementIterator(model.ElementBlocks.Main).Insert(line, ElementRelationship.Children);
			var exporter = new ArenaX2DModelExporter("author", "organization") { Section = model.RootSection, ElementRenderOrder = ElementRenderOrder.BackgroundToFore };
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + ArenaX2DModelExporter.FileExtension);

			var error = Assert.Throws<FileFormatException>(() => exporter.Export(path));

			Assert.IsType<ArgumentNullException>(error.InnerException);
			Assert.False(File.Exists(path));
			Assert.Empty(exporter.Warnings);
		}

		// A symbol fill's tiles sit at multiples of the pitch from the origin: over 0.5 to 9.5 with
		// pitch 2 that is 2, 4, 6 and 8 on each axis, and over 0.5 to 1.5 across there is none.
		[Fact]
		public void CountTilesCountsTheTilesThatLandInTheArea()
		{
			var exporter = new ArenaX2DModelExporter("author", "organization");
			MethodInfo countTiles = typeof(ArenaX2DModelExporter).GetMethod("CountTiles", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<Rect2D, int> count = area => (int)countTiles.Invoke(exporter, new object[] { area, Vector2.Zero, Vector2.Zero, 0d, new Vector2(2, 2) });

			Assert.Equal(16, count(new Rect2D(0.5, 0.5, 9, 9)));
			Assert.Equal(0, count(new Rect2D(0.5, 0.5, 1, 9)));
		}
	}
}
