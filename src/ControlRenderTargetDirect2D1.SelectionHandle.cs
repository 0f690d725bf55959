using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the handle of the fragment that draws the visible blocks.
/// </summary>
internal sealed class VisibleFragmentHost : ControlRenderBase
{
    #region Properties

    /// <summary>
    /// Gets the fragment.
    /// </summary>
    public new VisibleBlocksFragment Fragment
    {
        get
        {
            // The private setter and GetFragment only ever store a VisibleBlocksFragment, which
            // keeps this cast valid.
            return (VisibleBlocksFragment)base.Fragment;
        }
        
        private set
        {
            base.Fragment = value;
        }
    }
    
    /// <summary>
    /// Initialize new instance of VisibleFragmentHost
    /// instance.
    /// </summary>
    /// <param name="controlRenderTarget"> The control renderTarget.
    /// </param>
    public VisibleFragmentHost(ControlRenderTargetDirect2D1 controlRenderTarget) : base(controlRenderTarget)
    {
    }
    
    /// <summary>
    /// Gets the fragment.
    /// </summary>
    public VisibleBlocksFragment GetFragment
    {
        get
        {
            // Created on first access and kept until Release; after Release the next access builds
            // a new fragment on the same render target.
            if (this.Fragment == null)
            {
                this.Fragment = new VisibleBlocksFragment(this.ControlRenderTarget);
            }

            return this.Fragment;
        }
    }
    #endregion
}
