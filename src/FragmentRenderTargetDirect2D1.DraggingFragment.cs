using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the fragment that draws one element block.
/// </summary>
internal sealed class BlockDrawFragment : ElementDrawFragment2
{
    #region Fields

    /// <summary>
    /// The block of the element.
    /// </summary>
    private readonly ElementBlock block;

    #endregion
    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see
    /// cref="BlockDrawFragment"/> class.
    /// </summary>
    /// <param name="renderTarget"> The render target. </param>
    /// <param name="block"> The block of the element. </param>
    public BlockDrawFragment(RenderTargetDirect2D1 renderTarget, ElementBlock block) : base(renderTarget, SmoothDrag.None)
    {
        this.block = block;
    }

    #endregion
    #region Methods

    /// <summary>
    /// Draw.
    /// </summary>
    /// <param name="positionElement"> The position of the element.
    /// </param>
    /// <param name="shape"> The shape. </param>
    public void Draw(Vector2? positionElement, CompositeShape shape)
    {
        base.Draw(
            positionElement,
            drawer =>
            {
                // The context is fetched once, before the drawer asks for it; the callback then
                // ignores its block argument and always returns this one context.
                var context = this.RenderTarget.GetElementDrawContext(
                    ElementDrawMethod.Normal,
                    this.block);

                ElementsDrawer.GetContextCallback getContext =
                    curBlock => context;

                drawer.GetContext = getContext;
                // The drawer gets exactly this one block, so the shared context always matches the
                // block being drawn.
                drawer.Blocks = new[] { this.block };
            },
            shape,
            false,
            true);
    }
    #endregion
}
