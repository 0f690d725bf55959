/*
 * Base for Direct3D 11 draw contexts that turn element state colors and materials into brush
 * fragments, returning null whenever nothing should be drawn. RenderTarget and D3d11Device narrow
 * the base render target to its Direct3D 11 form. CreateMaterialBrush handles system solid
 * materials itself, otherwise asks the material for a brush, and falls back to
 * CreateStateColorBrush.
 */
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
    public abstract class ElementDrawContextDirect3D11 : ElementDrawContext3D
    {
        public abstract void AddFragment(ElementDrawFragmentDirect3D11 fragment);

        protected ElementDrawContextDirect3D11(RenderTarget3D renderTarget, ElementDrawMethod method)
            : base(renderTarget, method)
        {
        }

        public new RenderTargetDirect3D11 RenderTarget
        {
            get
            {
                // The cast assumes the base target is a RenderTargetDirect3D11; any other type
                // throws InvalidCastException.
                return (RenderTargetDirect3D11)base.RenderTarget;
            }
        }

        public D3DDevice D3d11Device
        {
            get
            {
                return RenderTarget.RenderContext.D3d11Device;
            }
        }

        public SolidElementBrushFragmentDirect3D11 CreateStateColorBrush(ElementStates states, MaterialFeel feel)
        {
            uint color;

            // An invisible referential block short-circuits before any color is computed.
            if (!ReferentialBlock.IsVisible)
            {
                return null;
            }

            color = GetStateColor(states);
            // A packed color with a zero top byte, such as 0x00FF0000, yields no brush.
            if ((color & 0xff000000) == 0)
            {
                return null;
            }

            return new SolidElementBrushFragmentDirect3D11(Condition, feel, color);
        }

        public ElementBrushFragmentDirect3D11 CreateMaterialBrush(OperationElementModifier modifier, ElementStates states, Material material, Material.GetElementBounds2D getBounds = null)
        {
            MaterialFeel feel;
            Color color;
            ElementBrushFragmentDirect3D11 brush;

            if (!ReferentialBlock.IsVisible)
            {
                return null;
            }

            if (material == null)
            {
                return null;
            }

            feel = material.Feel;

            if (material is SystemSolidMaterial)
            {
                SystemSolidMaterial solidMaterial = (SystemSolidMaterial)material;

                // Color adjusted for the element states; zero alpha means nothing to draw.
                color = GetBrushColor(states, solidMaterial.Color);
                if (color.A == 0)
                {
                    return null;
                }

                return new SolidElementBrushFragmentDirect3D11(Condition, feel, color);
            }

            // The explicit cast throws if the material returns a brush of another fragment type.
            brush = (ElementBrushFragmentDirect3D11)material.CreateBrush(new ElementBrushParameterDirect3D11(this, modifier, states, 1D, getBounds));
            if (brush != null)
            {
                return brush;
            }

            // A material that builds no brush falls back to the state color, keeping its feel.
            return CreateStateColorBrush(states, feel);
        }
    }
}
