using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

#pragma warning disable 1591
/// <summary>
/// Holds a render target and its element renderer.
/// </summary>
internal sealed class RenderTargetHolder
{
    /// <summary>
    /// The render target.
    /// </summary>
    private readonly BaseRenderTargetWpf2D renderTarget;

    /// <summary>
    /// The element renderer.
    /// </summary>
    private DirectElementRenderer elementRenderer;

    /// <summary>
    /// Creates a holder for the given render target.
    /// </summary>
    public RenderTargetHolder(BaseRenderTargetWpf2D renderTarget)
    {
        // The target is fixed for the holder's lifetime; any renderer created later is bound to
        // it.
        this.renderTarget = renderTarget;
    }

    /// <summary>
    /// The render target.
    /// </summary>
    public BaseRenderTargetWpf2D RenderTarget
    {
        get
        {
            return this.renderTarget;
        }
    }

    /// <summary>
    /// The element renderer, or null if none has been created.
    /// </summary>
    public DirectElementRenderer ElementRenderer
    {
        get
        {
            return this.elementRenderer;
        }
        set
        {
            this.elementRenderer = value;
        }
    }

    /// <summary>
    /// The element renderer, created on first use.
    /// </summary>
    public DirectElementRenderer LazyElementRenderer
    {
        get
        {
            // Creation happens only when the field is null, so a renderer set earlier through
            // ElementRenderer is kept and returned as is. Setting ElementRenderer back to null
            // makes the next read build a new one for the same render target. There is no locking,
            // so two threads reading at once could each create one.
            if (this.ElementRenderer == null)
            {
                this.ElementRenderer = new DirectElementRenderer(this.RenderTarget);
            }
            return this.ElementRenderer;
        }
    }
}
