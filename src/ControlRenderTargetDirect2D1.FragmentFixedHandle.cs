using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the handle of the fragment that draws one element block.
/// </summary>
internal sealed class ElementBlockRenderer : ControlRenderBase
{
    #region Fields
    
    /// <summary>
    /// The block of the element.
    /// </summary>
    private readonly ElementBlock ebleemnt;

    #endregion
    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see
    /// cref="ElementBlockRenderer"/> class.
    /// </summary>
    /// <param name="controlRenderTarget"> The control render
    /// target. </param>
    /// <param name="ebleemnt"> The element. </param>
    public ElementBlockRenderer(ControlRenderTargetDirect2D1 controlRenderTarget, ElementBlock ebleemnt) : base(controlRenderTarget)
    {
        this.ebleemnt = ebleemnt;
    }
    
    #endregion
    
    #region Properties

    /// <summary>
    /// Gets or sets the fragment.
    /// </summary>
    public new BlockDrawFragment Fragment
    {
        get
        {
            // The cast holds because every write goes through this class's setter or GetFragment,
            // both with a BlockDrawFragment.
            return (BlockDrawFragment)base.Fragment;
        }
        
        // This setter is public, unlike on the other handles, so callers may attach or detach a
        // fragment directly.
        set
        {
            base.Fragment = value;
        }
    }

    /// <summary>
    /// Gets the block of the element.
    /// </summary>
    public ElementBlock ElementBlock
    {
        get
        {
            return this.ebleemnt;
        }
    }

    /// <summary>
    /// Gets the fragment.
    /// </summary>
    public BlockDrawFragment GetFragment
    {
        get
        {
            // The fragment is made on first use and reused until Release sets it to null; it
            // always draws the block given to the constructor.
            if (this.Fragment == null)
            {
                this.Fragment = new BlockDrawFragment(this.ControlRenderTarget, this.ebleemnt);
            }
            
            return this.Fragment;
        }
    }
    #endregion
}
