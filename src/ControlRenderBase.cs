using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the handle of the control render target.
/// </summary>
internal abstract class ControlRenderBase
{
    #region Fields
    
    /// <summary>
    /// The control render target.
    /// </summary>
    private readonly ControlRenderTargetDirect2D1 controlRenderTarget;
    
    /// <summary>
    /// The fragment.
    /// </summary>
    private ElementDrawFragment2 fragment;
    
    #endregion
    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see
    /// cref="ControlRenderBase"/> class.
    /// </summary>
    /// <param name="controlRenderTarget"> The control render target.
    /// </param>
    protected ControlRenderBase(ControlRenderTargetDirect2D1 controlRenderTarget)
    {
        this.controlRenderTarget = controlRenderTarget;
    }
    
    #endregion
    #region Properties

    /// <summary>
    /// Gets the control render target.
    /// </summary>
    protected ControlRenderTargetDirect2D1 ControlRenderTarget
    {
        get
        {
            return this.controlRenderTarget;
        }
    }

    /// <summary>
    /// Gets or sets the fragment.
    /// </summary>
    public ElementDrawFragment2 Fragment
    {
        get
        {
            return this.fragment;
        }

        // Only derived handles may replace the fragment; each one narrows its type by hiding this
        // property with new.
        protected set
        {
            this.fragment = value;
        }
    }
    
    #endregion
    #region Methods

    /// <summary>
    /// Release.
    /// </summary>
    public void Release()
    {
        // Release may be called any number of times; once the fragment is null it does nothing.
        if (this.Fragment == null) 
            return;
        
        // The fragment is released before the reference is cleared, so the next GetFragment on
        // a derived handle builds a new fragment rather than reusing this one.
        this.Fragment.Release();
        this.Fragment = null;
    }
    #endregion
}
