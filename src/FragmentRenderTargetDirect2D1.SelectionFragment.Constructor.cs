using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

internal sealed partial class VisibleBlocksFragment
{
    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see
    /// cref="VisibleBlocksFragment"/> class.
    /// </summary>
    /// <param name="renderTarget"> The render target. </param>
    public VisibleBlocksFragment(RenderTargetDirect2D1 renderTarget) : base(renderTarget, SmoothDrag.None)
    {
    }

    #endregion
}
