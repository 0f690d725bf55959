/*
 * A recorded draw of a Rect2D at a height with a brush and an optional matrix; Draw replays it
 * through the per-type resource the context shares.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    public sealed class Rect3DElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
    {
        readonly ElementBrushFragmentDirect3D11 brush;
        readonly Matrix4? matrix;
        readonly double height;
        readonly Rect2D rect;

        Rect3DElementDrawFragmentTypeResourceDirect3D11 typeResource;

        public Rect3DElementDrawFragmentDirect3D11(
            ElementBrushFragmentDirect3D11 brush,
            Matrix4? matrix,
            double height,
            Rect2D rect )
        {
            this.brush = brush;
            this.matrix = matrix;
            this.height = height;
            this.rect = rect;
        }

        public override void Draw( ElementDrawFragmentContextDirect3D11 context )
        {
            // The type resource is looked up on the first Draw and kept in the field, so later
            // draws of this fragment skip the lookup.
            if ( typeResource == null )
                typeResource = context.GetElementTypeResource<Rect3DElementDrawFragmentTypeResourceDirect3D11>();
            var brush = context.CreateBrush( this.brush );
            // A brush that cannot be created ends the draw before any matrix is pushed, so nothing
            // needs popping.
            if ( brush == null ) return;
            if ( matrix != null ) context.PushTransform( matrix.Value );
            // The finally pops only when a matrix was pushed, keeping the context's transform
            // stack balanced even if drawing throws.
            try { typeResource.Draw( brush, height, rect ); }
            finally { if ( matrix != null ) context.PopTransform(); }
        }
    }
}
