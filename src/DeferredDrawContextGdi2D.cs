/*
 * Highlighted-drawing context that sends its fragments to the renderer's secondary fragment list,
 * not to its main one.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

internal sealed class DeferredDrawContextGdi2D : ElementDrawContextWithFragments
{
	public DeferredDrawContextGdi2D(RenderTarget2D renderTarget, GdiBlockRenderer context)
		: base(renderTarget, ElementDrawMethod.HighlightedDrawing, context)
	{ }

	public override void AddFragment(ElementDrawFragmentGdi2D fragment)
	{
		base.Context.AddSecondaryFragment(fragment);
	}
}
