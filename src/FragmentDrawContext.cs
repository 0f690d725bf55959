/*
 * Abstract draw context that keeps one ElementDrawFragment2 for subclasses and always passes
 * drawsDumbly as false.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

internal abstract class FragmentDrawContext : ElementDrawContextDirect2D1
{
    private readonly ElementDrawFragment2 _fragment;
    public FragmentDrawContext(RenderTarget2D renderTarget, ElementDrawMethod method, ElementDrawFragment2 fragment)
        : base(renderTarget, method, false)
    {
        _fragment = fragment;
    }
    protected ElementDrawFragment2 Fragment
    {
        get { return _fragment; }
    }
}
