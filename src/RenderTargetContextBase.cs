/*
 * Base for helpers that reach the view, model and render context through one stored Direct2D
 * render target; View and Model return null along a null chain.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

internal abstract class RenderTargetContextBase
{
    private readonly RenderTargetDirect2D1 renderTarget;
    protected RenderTargetContextBase(RenderTargetDirect2D1 renderTarget)
    {
        this.renderTarget = renderTarget;
    }
    protected RenderTargetDirect2D1 RenderTarget
    {
        get { return renderTarget; }
    }
    protected View2D View
    {
        get
        {
            if (RenderTarget == null) return null;
            return RenderTarget.View;
        }
    }
    protected Model Model
    {
        get
        {
            if (View == null) return null;
            return View.Model;
        }
    }
    protected DeviceRenderContext RenderContext
    {
        // Unlike View and Model, this has no null guard, so it needs a non-null render target.
        get { return RenderTarget.RenderContext; }
    }
}
