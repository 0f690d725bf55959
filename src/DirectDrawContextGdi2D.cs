/*
 * Normal-drawing context: fragments go to the renderer's main list, and immediate bounds widen the
 * renderer's dirty rectangle, so immediately drawn areas fall inside it.
 */
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

internal sealed class DirectDrawContextGdi2D : ElementDrawContextWithFragments
{
	public DirectDrawContextGdi2D(RenderTarget2D renderTarget, GdiBlockRenderer context)
		: base(renderTarget, ElementDrawMethod.Drawing, context)
	{ }

	protected override void AddImmediateBounds(Rect2D rectangle)
	{
		base.Context.ExpandDirtyRect(rectangle);
	}

	public override void AddFragment(ElementDrawFragmentGdi2D fragment)
	{
		base.Context.AddFragment(fragment);
	}
}
