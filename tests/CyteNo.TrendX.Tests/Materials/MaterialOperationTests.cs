using System.Collections.Generic;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using Xunit;

namespace CyteNo.TrendX.Tests.Materials
{
	/// <summary>
	/// The material dialog's job: the selected elements' materials are gathered into one setting each (singular or
	/// plural), and what the dialog sets is written into every element's material.
	/// </summary>
	public class MaterialOperationTests
	{
		[Fact]
		public void SolidMaterialsAreGatheredSettingBySettingAndTheSetColourReplacesOnlyTheColour()
		{
			var get = new GetMaterial2DElementOperation(new List<Material>(), false);
			get.AddMaterial(new SolidMaterial(0xff102030) { FrameIsVisible = false });
			get.AddMaterial(new SolidMaterial(0xff405060) { FrameIsVisible = false });

			var content = Assert.IsType<GetSolidMaterialElementOperationContent>(get.Content);
			Assert.True(content.Color.IsPlural);
			Assert.False(content.FrameIsVisible.SingularValue);
			Assert.True(content.FrameIsVisible.IsSingular);
			Assert.False(content.HasFeel.SingularValue);

			// A material of the same type keeps its frame; the colour and the (cleared) feel are written.
			Material same = new SolidMaterial(0xff102030) { FrameIsVisible = false, Feel = new MaterialFeel() };
			var set = new SetMaterial2DElementOperation(typeof(SolidMaterial), new SetSolidMaterialElementOperationContent(null, true, null, 0xffff0000));
			set.UpdateMaterial(ref same);
			Assert.Equal(0xffff0000u, ((SolidMaterial)same).Color);
			Assert.False(same.FrameIsVisible);
			Assert.Null(same.Feel);

			// A material of another type is replaced by a new solid material of that colour.
			Material other = new SystemSolidMaterial(0xff000000);
			set.UpdateMaterial(ref other);
			Assert.IsType<SolidMaterial>(other);
			Assert.Equal(0xffff0000u, ((SolidMaterial)other).Color);
			Assert.False(other.IsApplicationSpecific);
		}
		[Fact]
		public void SymbolFillSettingsAreGatheredAndOnlyTheSetOnesAreWritten()
		{
			var get = new GetMaterial2DElementOperation(new List<Material>(), false);
			get.AddMaterial(new Symbol2DMaterial { SymbolKey = 4, Pitch = new Math.Geometry.Vector2(10, 20) });
			get.AddMaterial(new Symbol2DMaterial { SymbolKey = 4, Pitch = new Math.Geometry.Vector2(10, 30) });
			var content = Assert.IsType<GetSymbol2DMaterialElementOperationContent>(get.Content);
			Assert.Equal(4u, content.SymbolKey.SingularValue);
			Assert.Equal(10.0, content.PitchX.SingularValue);
			Assert.True(content.PitchY.IsPlural);

			// Only the pitch's X is set: each material keeps its own Y.
			Material material = new Symbol2DMaterial { SymbolKey = 4, Pitch = new Math.Geometry.Vector2(10, 30), ShiftRatio = 0.5 };
			new SetMaterial2DElementOperation(typeof(Symbol2DMaterial), new SetSymbol2DMaterialElementOperationContent(
				null, false, null, null, 7u, null, 15.0, null, null, null, null, null, null)).UpdateMaterial(ref material);
			var symbol = (Symbol2DMaterial)material;
			Assert.Equal(7u, symbol.SymbolKey);
			Assert.Equal(new Math.Geometry.Vector2(15, 30), symbol.Pitch);
			Assert.Equal(0.5, symbol.ShiftRatio);
		}
	}
}
