using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;

/// <summary>
/// Represents the fragment that draws the visible blocks with selection.
/// </summary>
internal sealed partial class VisibleBlocksFragment : ElementDrawFragment2
{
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
                // Each block gets its own Normal context, looked up as the drawer asks for it.
                ElementsDrawer.GetContextCallback getContext =
                    curBlock => this.RenderTarget.GetElementDrawContext(ElementDrawMethod.Normal, curBlock);

                // The visible blocks are copied when the drawer is set up, so later changes to the
                // visibility list do not alter the array handed to the drawer.
                var blocks = this.Model.ElementBlocks.Visibles.ToArray();
                drawer.GetContext = getContext;
                drawer.Blocks = blocks;
                drawer.EnablesSelection = true;
            },
            shape,
            false,
            true);
    }
    #endregion
}
