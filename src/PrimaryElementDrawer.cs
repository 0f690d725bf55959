using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

#nullable disable

internal sealed class PrimaryElementDrawer :
  ElementDrawer
{
  /// <summary>
  /// Initializes a new instance of the <see cref="T:PrimaryElementDrawer" /> class.
  /// </summary>
  /// <param name="renderTarget">The render target.</param>
  /// <param name="cache">The cache.</param>
  public PrimaryElementDrawer(
    RenderTarget3D renderTarget,
    ElementRenderTarget cache)
    : base(renderTarget, ElementDrawMethod.TopBound, cache)
  {
  }

  /// <summary>Adds the fragment.</summary>
  /// <param name="fragment">The fragment.</param>
  public override void AddFragment(ElementDrawFragmentDirect3D9 fragment)
  {
    // The fragment is prepared against this drawer before it is stored, so the cache only ever
    // holds prepared fragments.
    fragment.Prepare(this);
    Cache.AddDrawFragment(fragment);
  }
}
