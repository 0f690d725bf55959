using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the fragment that draws with a filter.
/// </summary>
internal sealed class FilterFragment : ElementDrawFragment2
{
    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see
    /// cref="FilterFragment"/> class.
    /// </summary>
    /// <param name="renderTarget"> The render target. </param>
    public FilterFragment(RenderTargetDirect2D1 renderTarget) : base(renderTarget, SmoothDrag.None)
    {
    }

    #endregion
}
