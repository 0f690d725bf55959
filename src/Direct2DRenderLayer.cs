/*
 * Acts as a block draw context that forwards its work to its Model: the Direct2D target is read
 * from it, clip rectangles are pushed onto it, and draw fragments are appended to it.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

internal sealed class Direct2DRenderLayer : BlockDrawContext
{
    /// <summary>
    /// No draw method is supplied, so the base receives the default value.
    /// </summary>
    public Direct2DRenderLayer(RenderTarget2D renderTarget2D, ElementModel elementModel)
        : base(renderTarget2D, default(ElementDrawMethod), elementModel)
    {

    }

    public override Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget D2dRenderTarget
    {
        get 
        {
            return this.Model.D2dRenderTarget;
        }
    }

    protected override void ApplyClip(Rect2D drawingRect)
    {
        this.Model.PushDrawingRect(drawingRect);
    }

    public override void AddFragment(ElementDrawFragmentDirect3D112D drawFragment)
    {
        this.Model.AddFragment(drawFragment);
    }
    
}
