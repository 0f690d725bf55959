/*
 * Base of the cuboid drawers: Create picks one of two implementations from the device's feature
 * level, and Draw drops a null brush, then regulates the box and activates the context transform
 * before handing the work to the subclass's DrawCore.
 */
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    internal abstract class Cuboid3DElementDrawerDirect3D11 : ElementDrawerDirect3D11
    {
        protected Cuboid3DElementDrawerDirect3D11( ElementDrawFragmentContextDirect3D11 context ) : base( context ) { }

        public static Cuboid3DElementDrawerDirect3D11 Create( ElementDrawFragmentContextDirect3D11 context )
        {
            var renderContext = context.RenderContext;
            // Any device below Level_11_0, for example Level_10_1, gets
            // Cuboid3DElementDrawerDirect3D119; Level_11_0 and higher get
            // Cuboid3DElementDrawerDirect3D1111.
            if ( renderContext.FeatureLevel < FeatureLevel.Level_11_0 ) return new Cuboid3DElementDrawerDirect3D119( context );
            else return new Cuboid3DElementDrawerDirect3D1111( context );
        }

        public void Draw( ElementBrushDirect3D11 brush, Cuboid3DMaterialMap materialMap, Rect3D rect )
        {
            if ( brush == null )
                return;

            // Regulate runs before DrawCore, so subclasses receive the regulated rectangle.
            rect.Regulate();
            Context.ActivateTransform();
            DrawCore( brush, materialMap, rect );
        }

        protected abstract void DrawCore( ElementBrushDirect3D11 brush, Cuboid3DMaterialMap materialMap, Rect3D rect );
    }
}
