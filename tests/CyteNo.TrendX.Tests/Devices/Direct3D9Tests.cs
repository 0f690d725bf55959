using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using Xunit;

namespace CyteNo.TrendX.Tests.Devices
{
	/// <summary>
	/// The Direct3D 9 device (032) as the elements reach it: the draw context that hands them their brushes.
	/// The device itself is not made here (its render context makes a hidden window through user32, which
	/// Mono lacks), nor a render target (RenderTarget3D keeps its snap marker as a WPF bitmap) or the
	/// element render target that queues and draws the fragments (its drawing fields are WPF's).
	/// </summary>
	public class Direct3D9Tests
	{
		// A draw context as 032's drawers are, without their element render target (Mono can't load its WPF fields).
		sealed class DrawContext : ElementDrawContextDirect3D9
		{
			public DrawContext() : base(null, ElementDrawMethod.Deferred)
			{
			}

			public override void AddFragment(ElementDrawFragmentDirect3D9 fragment)
			{
			}
		}

		[Fact]
		public void DrawContextGivesASystemMaterialsColourUnlessItIsTransparentOrTheBlockHidden()
		{
			var model = new Model();
			var drawer = new DrawContext();
			drawer.ReferentialBlock = new ElementBlock(model, true, false);

			var brush = (SolidElementBrushFragmentDirect3D9)drawer.CreateMaterialBrush(null, ElementStates.None, new SystemSolidMaterial(0xFF336699));
			Assert.Equal(0xFF336699u, brush.Color);
			Assert.Null(drawer.CreateMaterialBrush(null, ElementStates.None, new SystemSolidMaterial(0x00336699)));

			drawer.ReferentialBlock = new ElementBlock(model, false, false);
			Assert.Null(drawer.CreateMaterialBrush(null, ElementStates.None, new SystemSolidMaterial(0xFF336699)));
		}
	}
}
