/*
 * Highlighted-drawing context with dumb drawing on, which hands fragments straight to its
 * DumbRenderTargetGdi2D instead of to a GdiBlockRenderer.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

internal sealed class DumbDrawContextGdi2D : ElementDrawContextGdi2D
{
	public DumbDrawContextGdi2D(DumbRenderTargetGdi2D renderTarget)
		: base(renderTarget, ElementDrawMethod.HighlightedDrawing, /* drawDumbly = */ true)
	{
	}

	private DumbRenderTargetGdi2D DumbTarget
	{
		get
		{
			return (DumbRenderTargetGdi2D)base.RenderTarget;
		}
	}

	public override void AddFragment(ElementDrawFragmentGdi2D fragment)
	{
		this.DumbTarget.AddFragment(fragment);
	}
}
