using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the handle of the filter fragment.
/// </summary>
internal sealed class FilterFragmentHost : ControlRenderBase
{
    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see
    /// cref="FilterFragmentHost"/> class.
    /// </summary>
    /// <param name="controlRenderTarget"> The control render target.
    /// </param>
    public FilterFragmentHost(ControlRenderTargetDirect2D1 controlRenderTarget) : base(controlRenderTarget)
    {
    }
    
    #endregion
    #region Properties

    /// <summary>
    /// Gets the fragment.
    /// </summary>
    public new FilterFragment Fragment
    {
        get
        {
            // The private setter and GetFragment only ever store a FilterFragment, so this cast
            // cannot fail through this class.
            return (FilterFragment)base.Fragment;
        }
        
        private set
        {
            base.Fragment = value;
        }
    }
    
    /// <summary>
    /// Gets the fragment.
    /// </summary>
    public FilterFragment GetFragment
    {
        get
        {
            // Lazily created on first use; Release clears it, and the next access creates a new
            // one.
            if (this.Fragment == null)
            {
                this.Fragment = new FilterFragment(this.ControlRenderTarget);
            }
            
            return this.Fragment;
        }
    }
    #endregion
}
