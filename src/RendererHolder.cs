/*
 * Holds one render target and creates its DirectElementRenderer lazily on the first
 * ElementRenderer read, keeping it until Release disposes it. A later read then builds a fresh
 * renderer on the same target.
 */
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

internal sealed class RendererHolder
{
    #region Field
    private readonly BaseRenderTargetWpf2D _renderTargetWpf;
    private DirectElementRenderer _directElementRenderer;
    #endregion
    #region Constructor
    public RendererHolder(BaseRenderTargetWpf2D renderTargetWpf)
    {
        _renderTargetWpf = renderTargetWpf;
    }
    #endregion
    #region Property
    public DirectElementRenderer CachedRenderer
    {
        get
        {
            return _directElementRenderer;
        }
        private set
        {
            this._directElementRenderer = value;
        }
    }
    public DirectElementRenderer ElementRenderer
    {
        get
        {
            if (CachedRenderer == null)
            {
                CachedRenderer = new DirectElementRenderer(_renderTargetWpf);
            }
            return CachedRenderer;
        }
    }
    #endregion
    #region Function
    /// <summary>
    /// A second call does nothing, because clearing the field after Dispose stops the disposed
    /// renderer from being returned or disposed again.
    /// </summary>
    public void Release()
    {
        if (CachedRenderer != null)
        {
            CachedRenderer.Dispose();
            CachedRenderer = null;
        }
    }
    #endregion

}
