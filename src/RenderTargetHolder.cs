using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

/// <summary>
/// Base class for render target work.
/// </summary>
internal abstract class RenderTargetHolder
{
    /// <summary>
    /// GDI RenderTarget in use.
    /// </summary>
    private readonly RenderTargetGdi2D m_renderTarget;

    /// <summary>
    /// Initializes a new instance of the RenderTargetHolder class.
    /// </summary>
    /// <param name="target">
    /// GDI RenderTarget enclosing.
    /// </param>
    public RenderTargetHolder(RenderTargetGdi2D target)
    {
        this.m_renderTarget = target;
    }

    /// <summary>
    /// RenderTarget for the draw operations.
    /// </summary>
    protected RenderTargetGdi2D RenderTarget
    {
        get
        {
            return this.m_renderTarget;
        }
    }

    /// <summary>
    /// Gets the view for the RenderTargetGdi2D in use.
    /// </summary>
    public View2D View
    {
        get
        {
            // Each read goes back to the render target, so a view replaced on the target shows up
            // here.
            return this.RenderTarget.View;
        }
    }

    /// <summary>
    /// Gets the model of the view that is in use.
    /// </summary>
    protected Model Model
    {
        get
        {
            // When the target has no view, this gives null instead of throwing.
            return this.View != null ? this.View.Model : null;
        }
    }

    /// <summary>
    /// Gets current draw fragment's render context.
    /// </summary>
    protected DeviceRenderContext RenderContext
    {
        get
        {
            // The context is read from the target on each access, so it follows whichever fragment
            // the target is currently drawing.
            return this.RenderTarget.RenderContext;
        }
    }
}
