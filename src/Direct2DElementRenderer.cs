/*
 * Draw context for Direct2D1 element fragments. It takes its render target from a
 * RenderTargetHolder that callers attach and detach, and it appends added fragments to the
 * fragment given at construction.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

internal sealed class Direct2DElementRenderer : FragmentDrawContext
{
    private CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder targetHolder = null;

    public Direct2DElementRenderer(RenderTarget2D renderTarget, ElementDrawFragment2 fragment) : base(renderTarget, ElementDrawMethod.Direct2D1, fragment) {}

    internal void SetTarget(CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder holder) { targetHolder = holder; }

    internal void ClearTarget() { targetHolder = null; }

    /// <summary>
    /// Reads through the holder, so SetTarget must have run, with no later ClearTarget, before this
    /// property is read.
    /// </summary>
    public override RenderTarget D2dRenderTarget { get { return targetHolder.D2dRenderTarget; } }

    public override void AddFragment(ElementDrawFragmentDirect2D1 fragment)
    {
        base.Fragment.AddFragment(fragment);
    }
}
