/*
 * Draw context that forwards every fragment to a DumbRenderTargetDirect2D1, built with
 * ElementDrawMethod.ReplaceFragments and drawsDumbly set, while exposing the separately supplied
 * Direct2D render target unchanged.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

internal sealed class DumbRenderTargetDrawContext : ElementDrawContextDirect2D1
{
    private readonly Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget d2dRenderTarget;
    public DumbRenderTargetDrawContext(DumbRenderTargetDirect2D1 renderTarget, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget d2dRenderTarget)
        : base(renderTarget, ElementDrawMethod.ReplaceFragments, true)
    {
        this.d2dRenderTarget = d2dRenderTarget;
    }
    private DumbRenderTargetDirect2D1 DumbRenderTarget
    {
        // The cast relies on the base returning the DumbRenderTargetDirect2D1 passed to the
        // constructor.
        get { return (DumbRenderTargetDirect2D1)RenderTarget; }
    }
    public override Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget D2dRenderTarget
    {
        get { return d2dRenderTarget; }
    }
    public override void AddFragment(ElementDrawFragmentDirect2D1 fragment)
    {
        DumbRenderTarget.AddFragment(fragment);
    }
}
