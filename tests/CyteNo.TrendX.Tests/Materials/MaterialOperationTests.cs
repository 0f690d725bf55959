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
			Assert.False(other.IsSystem);
		}
	}
}
