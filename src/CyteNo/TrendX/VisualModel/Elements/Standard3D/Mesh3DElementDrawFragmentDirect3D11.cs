/*
 * Draws the meshes of one mesh resource, pairing mesh i with brush i and optionally wrapping each
 * draw in a transform. Keep and unkeep calls are forwarded to the resource. Draw gets a shared
 * per-type resource from the context once and then hands each mesh to it.
 */
using System;

using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using GeometryMatrix4 = CyteNo.TrendX.Math.Geometry.Matrix4;


namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
  public sealed class Mesh3DElementDrawFragmentDirect3D11:
    ElementDrawFragmentDirect3D11

  {
    public Mesh3DElementDrawFragmentDirect3D11(
      Mesh3DElementResourceDirect3D11 resource,
      ElementBrushFragmentDirect3D11[] brushes,
      GeometryMatrix4? matrix)
    {
      this.resource = resource;
      this.brushes = brushes;
      this.matrix = matrix;
    }


    public Mesh3DElementDrawFragmentDirect3D11(
      Mesh3DElementResourceDirect3D11 resource,
      ElementBrushFragmentDirect3D11 brush,
      GeometryMatrix4? matrix)
    {
      this.resource = resource;
      brushes = new ElementBrushFragmentDirect3D11[] {brush};
      this.matrix = matrix;
    }


    public override bool KeepResources()
    {
      return this.resource.Keep();
    }


    public override void UnkeepResources()
    {
      this.resource.Unkeep();
    }


    public override void Draw(
      ElementDrawFragmentContextDirect3D11 context)
    {
      if(this.typeResource == null) {
        this.typeResource = context.GetElementTypeResource<
          Mesh3DElementDrawFragmentTypeResourceDirect3D11>();
      }

      // With 3 brushes and 2 mesh descriptions, count is 2, so only meshes 0 and 1 are drawn and
      // the extra brush is ignored.
      int count = System.Math.Min(
        brushes.Length, this.resource.MeshDescriptions.Length);

      for(int meshIndex = 0; meshIndex < count; meshIndex++) {
        ElementBrushDirect3D11 brush =
          context.CreateBrush(brushes[meshIndex]);

        // A brush the context cannot create skips its mesh before any transform is pushed.
        if(brush == null) {
          continue;
        }

        if(matrix != null) {
          context.PushTransform((GeometryMatrix4)matrix);
        }

        // The pop sits in finally so the transform stack stays balanced even if the draw throws.
        try {
          typeResource.Draw(this.resource, meshIndex, brush);
        }
        finally {
          if(matrix != null) {
            context.PopTransform();
          }
        }
      }
    }


    private readonly Mesh3DElementResourceDirect3D11 resource;
    private readonly ElementBrushFragmentDirect3D11[] brushes;
    private readonly GeometryMatrix4? matrix;

    private Mesh3DElementDrawFragmentTypeResourceDirect3D11 typeResource;
  }
}
