/*
 * Turns colors and materials into Direct3D 9 brush fragments for an element, and exposes the typed
 * render target and its active device. Both brush factories return null when the referential block
 * is invisible, and also when a solid color has zero alpha, so callers must handle null. System
 * solid materials become solid brushes directly, while other materials build their own brush from
 * a parameter that carries this context. Subclasses decide how fragments are collected through
 * AddFragment.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
    public abstract class ElementDrawContextDirect3D9 : ElementDrawContext3D
    {
        public RenderTargetDirect3D9 RenderTarget
        {
            get
            {
                // The cast throws if the base render target is not a RenderTargetDirect3D9, since
                // the constructor accepts any RenderTarget3D.
                return (RenderTargetDirect3D9)base.RenderTarget;
            }
        }
        public Graphics.Direct3D9.Device Device
        { get { return RenderTarget.RenderContext.ActiveDevice; } }
        public SolidElementBrushFragmentDirect3D9 CreateSolidBrush(MaterialFeel feel, System.Windows.Media.Color color)
        {
            if (!base.ReferentialBlock.IsVisible)
                return null;
            if (color.A == 0)
                return null;
            return new SolidElementBrushFragmentDirect3D9(feel, ColorType.ToArgb(color));
        }
        public ElementBrushFragmentDirect3D9 CreateMaterialBrush(OperationElementModifier modifier, ElementStates states, Material material, Material.GetElementBounds2D getBounds = null)
        {
            if (!ReferentialBlock.IsVisible)
                return null;
            if (material == null)
                return null;
            if (material is SystemSolidMaterial)
            {
                var surface = (SystemSolidMaterial)material;
                uint color = surface.Color;
                // Masks the alpha byte of the ARGB value, so 0x00FF0000 is skipped while
                // 0x80FF0000 still yields a brush.
                if ((color & 0xFF000000u) == 0u)
                    return null;
                return new SolidElementBrushFragmentDirect3D9(material.Feel, color);
            }
            ElementBrushParameterDirect3D9 parameter = new ElementBrushParameterDirect3D9(this, modifier, states, 1d, getBounds);
            // The cast throws if the material returns a brush of another type.
            return (ElementBrushFragmentDirect3D9)material.CreateBrush(parameter);
        }
        public abstract void AddFragment(ElementDrawFragmentDirect3D9 fragment);
        protected ElementDrawContextDirect3D9(RenderTarget3D renderTarget, ElementDrawMethod method) : base(renderTarget, method)
        {
        }
    }
}
