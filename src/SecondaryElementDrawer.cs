using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

#nullable disable

internal sealed class SecondaryElementDrawer :
  ElementDrawer
{
  /// <summary>
  /// Initializes a new instance of the <see cref="T:SecondaryElementDrawer" /> class.
  /// </summary>
  /// <param name="renderTarget">The render target.</param>
  /// <param name="cache">The cache.</param>
  public SecondaryElementDrawer(
    RenderTarget3D renderTarget,
    ElementRenderTarget cache)
    : base(renderTarget, ElementDrawMethod.BottomBound, cache)
  {
  }

  /// <summary>Adds the fragment.</summary>
  /// <param name="fragment">The fragment.</param>
  public override void AddFragment(ElementDrawFragmentDirect3D9 fragment)
  {
    // Unlike the top-bound drawer, fragments here are queued rather than added, placing them in
    // the other of the two ordered passes.
    fragment.Prepare(this);
    Cache.EnqueueDrawFragment(fragment);
  }
}
