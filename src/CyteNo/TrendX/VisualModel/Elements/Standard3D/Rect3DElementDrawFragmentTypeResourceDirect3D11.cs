/*
 * Holds the rectangle drawer for one context, creating it through Create on the first Draw and
 * disposing it when the resource is destroyed.
 */
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    internal sealed class Rect3DElementDrawFragmentTypeResourceDirect3D11 : ElementDrawFragmentTypeResourceDirect3D11
    {
        Rect3DElementDrawerDirect3D11 drawer;
        Rect3DElementDrawerDirect3D11 Drawer => drawer ?? ( drawer = Rect3DElementDrawerDirect3D11.Create( Context ) );

        internal void Draw( ElementBrushDirect3D11 brush, double height, Rect2D rect )
        {
            Drawer.Draw( brush, height, rect );
        }

        protected override void DestroyResource()
        {
            // Clearing the field lets the Drawer property create a fresh drawer if Draw is called
            // again.
            if ( drawer != null ) { drawer.Dispose(); drawer = null; }
        }
    }
}
