/*
 * Routes fragments from a draw context to a DirectElementRenderer instead of to a surface. The
 * context always uses the Normal draw method, passes false to its base, and holds the renderer
 * only to forward fragments.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry;

using CyteNo.TrendX.Math.Geometry2D;

using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	internal sealed class RendererDrawContext : ElementDrawContextWpf2D
	{
		private readonly DirectElementRenderer renderer;

		public RendererDrawContext(RenderTarget2D renderTarget, DirectElementRenderer renderer)
		: base(renderTarget, ElementDrawMethod.Normal, false)
		{
			this.renderer = renderer;
		}

		private DirectElementRenderer Renderer
		{
			get
			{
				return this.renderer;
			}
		}

		public override void AddFragment(ElementDrawFragmentWpf2D fragment)
		{
			// Each fragment is handed to the renderer as it is, with no filtering in this method.
			this.Renderer.AddFragment(fragment);
		}
	}
}
