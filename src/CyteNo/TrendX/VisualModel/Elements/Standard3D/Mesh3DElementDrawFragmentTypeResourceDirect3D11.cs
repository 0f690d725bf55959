/*
 * Passes each mesh draw to a mesh drawer that is created from the context on first use.
 * DestroyResource disposes and clears the drawer, so a later draw builds a fresh one.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;


namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
  internal sealed class Mesh3DElementDrawFragmentTypeResourceDirect3D11:
    ElementDrawFragmentTypeResourceDirect3D11

  {
    internal void Draw(
      Mesh3DElementResourceDirect3D11 resource,
      int meshIndex,
      ElementBrushDirect3D11 brush)
    {
      this.Drawer.Draw(resource, meshIndex, brush);
    }


    protected override void DestroyResource()
    {
      if(this.drawer != null) {
        this.drawer.Dispose();
        this.drawer = null;
      }
    }


    private Mesh3DElementDrawerDirect3D11 Drawer
    {
      get
      {
        if(this.drawer == null) {
          this.drawer = Mesh3DElementDrawerDirect3D11.Create(this.Context);
        }
        return this.drawer;
      }
    }


    private Mesh3DElementDrawerDirect3D11 drawer;
  }
}
