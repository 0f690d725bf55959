/*
 * Adapts a dump render target to the element drawing pipeline: fragments added to this context are
 * forwarded to that target, while a separate Direct2D render target is exposed for 2D drawing.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;



// ダンプレンダーターゲットを根こそぎ描画するためのレンダーターゲット
sealed class Direct2DDrawContext : ElementDrawContextDirect3D112D
{
    readonly Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget _d2dRT;

    DumbRenderTargetDirect3D112D _dumbRT
    {
        get
        {
            return (DumbRenderTargetDirect3D112D)RenderTarget;
        }
    }

    public override Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget D2dRenderTarget
    {
        get
        {
            return _d2dRT;
        }
    }

    /// <summary>
    /// The target passed here becomes the base RenderTarget, which is what the cast in _dumbRT
    /// depends on.
    /// </summary>
    public Direct2DDrawContext(DumbRenderTargetDirect3D112D rt, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget d2d1rt)
        : base(rt,  CyteNo.TrendX.VisualModel.ElementDrawMethod.Transform, true)
    {
        _d2dRT = d2d1rt;
    }

    public override void AddFragment(ElementDrawFragmentDirect3D112D fragment)
    {
        _dumbRT.AddFragment(fragment);
    }
}
