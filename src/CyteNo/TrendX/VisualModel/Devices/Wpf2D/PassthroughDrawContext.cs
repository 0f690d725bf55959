/*
 * Hands its drawing output straight to the Wpf2D surface it was built with, always under the
 * Normal draw method. Immediate bounds widen the surface's dirty rectangle.
 */
using CyteNo.TrendX.VisualModel.Base2D;

using CyteNo.TrendX.Math.Geometry2D;

using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	internal sealed class PassthroughDrawContext : SurfaceDrawContextWpf2D
	{
		public PassthroughDrawContext(RenderTarget2D renderTarget, ElementDrawSurfaceWpf2D surface)
		: base(renderTarget, ElementDrawMethod.Normal, surface)
		{
		}

		protected override void AddImmediateBounds(Rect2D bounds)
		{
			base.DrawSurface.ExpandDirtyRect(bounds);
		}

		public override void AddFragment(ElementDrawFragmentWpf2D fragment)
		{
			// Fragments go to the surface unchanged, and this context keeps no list of them.
			base.DrawSurface.AddFragment(fragment);
		}
	}
}
