using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using Xunit;

namespace CyteNo.TrendX.Tests.Materials
{
	/// <summary>
	/// The materials' own rules: a pattern keeps its spacing across a change of pattern type and scales its lengths
	/// between sheet and world; materials come back from the document as they were saved; a texture's tile takes its
	/// size and origin from the element's bounds and the image.
	/// </summary>
	public class MaterialRuleTests
	{
		static Material SaveAndLoad(Material material, System.Action<XmlElement> edit = null)
		{
			var storer = new DocumentStorer(new ModelSerializer(new Model()));
			XmlElement root = storer.Document.CreateElement("element");
			storer.Document.AppendChild(root);
			material.Save(storer, root, "material");
			if (edit != null)
				edit((XmlElement)root.FirstChild);
			return Material.Load(new DocumentLoader(new ModelSerializer(new Model())), (XmlElement)root.FirstChild);
		}

		[Fact]
		public void PatternTypeChangeCarriesTheSpacingAndTheDirection()
		{
			var material = new Pattern2DMaterial(false, Pattern2DMaterialTypes.Lines, 0.0, MaterialUnits.Relative, Vector2.Zero);
			material.Parameter0 = 7;
			material.Parameter1 = 0.3;

			var carried = new Pattern2DMaterialBaseParameter();
			material.GetBaseParameter(carried);
			material.PatternType = Pattern2DMaterialTypes.Bricks;
			material.ResetParameter(carried);
			// Bricks one pitch high and two wide.
			Assert.Equal(14, material.Parameter0);
			Assert.Equal(7, material.Parameter1);

			material.GetBaseParameter(carried);
			material.PatternType = Pattern2DMaterialTypes.AlternateLines;
			material.ResetParameter(carried);
			Assert.Equal(7, material.Parameter0);
			Assert.Equal(0.3, material.Parameter1);

			// Nothing carried: the type's defaults.
			material.ResetParameter(null);
			Assert.Equal(Pattern2DMaterialBaseParameter.DefaultPitch, material.Parameter0);
			Assert.Equal(Pattern2DMaterialBaseParameter.DefaultLineDirection, material.Parameter1);
		}

		[Fact]
		public void SheetScaleConvertsOnlyTheLengths()
		{
			var lines = new Pattern2DMaterial(true, Pattern2DMaterialTypes.Lines, 0.0, MaterialUnits.Relative, Vector2.Zero);
			lines.Parameter0 = 500;
			lines.Parameter1 = 0.5;
			lines.ConvertParameter(true);
			Assert.Equal(5, lines.Parameter0, 9);
			Assert.Equal(0.5, lines.Parameter1);
			lines.ConvertParameter(false);
			Assert.Equal(500, lines.Parameter0, 9);

			var colonial = new Pattern2DMaterial(true, Pattern2DMaterialTypes.Colonial, 0.0, MaterialUnits.Relative, Vector2.Zero);
			Assert.Equal(400, colonial.Parameter0);
			colonial.ConvertParameter(true);
			Assert.Equal(4, colonial.Parameter0, 9);
			Assert.Equal(2, colonial.Parameter1, 9);
		}

		[Fact]
		public void ColonialTileIsTheUnitSizeWithRowsOneBasePitchApart()
		{
			var colonial = new Pattern2DMaterial(true, Pattern2DMaterialTypes.Colonial, 0.0, MaterialUnits.Relative, Vector2.Zero);
			// The strokes lie in a space one wide and two rows high: the 400 by 200 unit scales a row to 100.
			Assert.Equal(new Vector2(400, 100), Pattern2DMaterialTypes.Colonial.GetBrushScale(colonial));
			Assert.Equal(100, Pattern2DMaterialTypes.Colonial.GetBasePitch(colonial));
		}

		[Fact]
		public void PatternMaterialComesBackFromTheDocument()
		{
			var material = new Pattern2DMaterial(true, Pattern2DMaterialTypes.Textile, 3, 1, 2, 4, 5, 6, 8, 12, 0, 0, 0.25, MaterialUnits.World, new Vector2(1, -2));
			var loaded = Assert.IsType<Pattern2DMaterial>(SaveAndLoad(material));
			Assert.Same(Pattern2DMaterialTypes.Textile, loaded.PatternType);
			Assert.True(loaded.IsWorldScale);
			Assert.Equal(new uint[] { 3, 1, 2, 4, 5, 6 }, new[] { loaded.Pen0Thickness, loaded.Pen0DashStyle, loaded.Pen0Color, loaded.Pen1Thickness, loaded.Pen1DashStyle, loaded.Pen1Color });
			Assert.Equal(8, loaded.Parameter0);
			Assert.Equal(12, loaded.Parameter1);
			Assert.Equal(0.25, loaded.Direction, 9);
			Assert.Equal(MaterialUnits.World, loaded.OriginUnits);
			Assert.Equal(new Vector2(1, -2), loaded.Origin);

			// A document from before the pattern's own direction: the colonial pattern kept it in its third parameter.
			var colonial = new Pattern2DMaterial(false, Pattern2DMaterialTypes.Colonial, 0, MaterialUnits.Relative, Vector2.Zero);
			var old = (Pattern2DMaterial)SaveAndLoad(colonial, element =>
			{
				element.RemoveAttribute("Direction");
				element.SetAttribute("Parameter2", AngleType.ToString(0.5));
			});
			Assert.Equal(0.5, old.Direction, 9);
		}

		[Fact]
		public void GradientComesBackFromTheDocumentAndMissingSettingsTakeTheirDefaults()
		{
			var gradient = new Gradient2DMaterial(Gradient2DMaterialType.Radial, 0xff102030, 0x80405060, 0.25f, 0.5);
			var loaded = Assert.IsType<Gradient2DMaterial>(SaveAndLoad(gradient));
			Assert.Equal(Gradient2DMaterialType.Radial, loaded.GradientType);
			Assert.Equal(0xff102030u, loaded.BaseColor);
			Assert.Equal(0x80405060u, loaded.PeakColor);
			Assert.Equal(0.25f, loaded.PeakPosition);
			Assert.Equal(0.5, loaded.Direction, 9);

			var plain = (Gradient2DMaterial)SaveAndLoad(gradient, element =>
			{
				element.RemoveAttribute("GradientType");
				element.RemoveAttribute("PeakColor");
				element.SetAttribute("PeakPosition", "not a number");
			});
			Assert.Equal(Gradient2DMaterialType.Linear, plain.GradientType);
			Assert.Equal(0u, plain.PeakColor);
			Assert.Equal(0f, plain.PeakPosition);
			Assert.Equal(0xff102030u, plain.BaseColor);
		}

		[Fact]
		public void LinesMaterialUndoBringsBackTheLinesBeforeACoordinateChange()
		{
			var material = new Lines2DMaterial(false, new[] { new Lines2DMaterial.Line(1, 0, 0, Vector2.Zero, 0, 5) }, 0, MaterialUnits.Relative, Vector2.Zero);
			var data = new System.Collections.Generic.List<object>();
			((Data.UndoManager.ISimpleUndoItem)material).Backup(null, false, data);
			material.ChangeCoordinateSystem2D(null, new CoordinateSystem2D(Vector2.Zero, 0, 2));
			int index = 0;
			((Data.UndoManager.ISimpleUndoItem)material).Restore(null, false, data.ToArray(), ref index);
			Assert.Equal(5, material.Lines[0].Pitch);
		}

		[Fact]
		public void TextureTileTakesItsSizeAndOriginFromTheBoundsAndTheImage()
		{
			var bounds = new Rect2D(0, 0, 40, 20);
			Material.GetElementBounds2D getBounds = matrix => matrix.HasValue ? bounds.GetTransformedBounds(matrix.Value) : bounds;
			Vector2 origin, size;

			// Relative: half the bounds, placed a quarter of the width right of the centre.
			var texture = new TextureMaterial { Size = new Vector2(0.5, 0.5), Origin = new Vector2(0.25, 0) };
			Assert.True(texture.GetTile(getBounds, null, 0, 1, 1, new Vector2(100, 50), out origin, out size));
			Assert.Equal(new Vector2(20, 10), size);
			Assert.Equal(new Vector2(30, 10), origin);

			// By width: the height follows the image's aspect, times the height's ratio.
			texture.SizeBase = TextureMaterialSizeBase.Width;
			texture.Size = new Vector2(0.5, 2);
			Assert.True(texture.GetTile(getBounds, null, 0, 1, 1, new Vector2(100, 50), out origin, out size));
			Assert.Equal(new Vector2(20, 20), size);

			// Real lengths follow the drawing scale and keep their own origin.
			var world = new TextureMaterial { SizeUnits = MaterialUnits.World, OriginUnits = MaterialUnits.World, Size = new Vector2(3, 4), Origin = new Vector2(5, 6) };
			Assert.True(world.GetTile(getBounds, null, 0, 1, 2, new Vector2(100, 50), out origin, out size));
			Assert.Equal(new Vector2(6, 8), size);
			Assert.Equal(new Vector2(5, 6), origin);

			// Empty bounds give no tile.
			bounds = new Rect2D(0, 0, 0, 0);
			Assert.False(texture.GetTile(getBounds, null, 0, 1, 1, new Vector2(100, 50), out origin, out size));
		}
	}
}
