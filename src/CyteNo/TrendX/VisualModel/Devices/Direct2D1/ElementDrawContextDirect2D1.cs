/*
 * Builds the brush and pen fragments that elements use when drawing through Direct2D, choosing
 * colors, thicknesses and dash patterns from element states, materials and view settings.
 * Subclasses supply the Direct2D render target and decide what happens to added fragments. When
 * ReferentialBlock is not visible, most factory methods return an eraser brush or pen in the
 * view's enabled background color made fully opaque, instead of the requested one. A null result
 * means there is nothing to draw, for example a fully transparent color, a zero thickness or an
 * empty dash array.
 */
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
    public abstract class ElementDrawContextDirect2D1 : ElementDrawContext2D
    {
        public abstract Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget D2dRenderTarget { get; }
        public abstract void AddFragment(ElementDrawFragmentDirect2D1 fragment);
        /// <summary>
        /// Eraser brush: the enabled background color with alpha raised to 255, so it paints over
        /// earlier drawing rather than blending with it.
        /// </summary>
        public SolidElementBrushFragmentDirect2D1 CreateEraserBrush()
        {
            Color color = View.EnabledBackground.Color;
            color.A = byte.MaxValue;
            return new SolidElementBrushFragmentDirect2D1(0, color);
        }
        public SolidElementBrushFragmentDirect2D1 CreateSolidBrush(Color color)
        {
            // Invisibility is checked before transparency, so an invisible block gets an eraser
            // brush even when the requested color is fully transparent.
            if (!ReferentialBlock.IsVisible) return CreateEraserBrush();
            if (color.A == 0) return null;
            return new SolidElementBrushFragmentDirect2D1(0, color);
        }
        public SolidElementBrushFragmentDirect2D1 CreateStateColorBrush(ElementStates states)
        {
            if (!ReferentialBlock.IsVisible) return CreateEraserBrush();
            var color = GetStateColor(states);
            // Only the high byte of the state color is tested: 0x00FF0000 gives null, while
            // 0x80FF0000 yields a brush.
            if ((color & 0xFF000000) != 0) return new SolidElementBrushFragmentDirect2D1(color, 0);
            return null;
        }
        public ElementBrushFragmentDirect2D1 CreateMaterialBrush(OperationElementModifier modifier, ElementStates states, Material material, Material.GetElementBounds2D getBounds)
        {
            // The checks run in this order, so invisibility wins over a None representation or a
            // null material.
            if (!ReferentialBlock.IsVisible) return CreateEraserBrush();
            if (View.MaterialRepresentation == MaterialRepresentation.None) return null;
            if (material == null) return null;
            uint color = GetStateColor(states);
            var solidMaterial = material as SystemSolidMaterial;
            if (solidMaterial != null)
            {
                Color brushColor = GetBrushColor(states, solidMaterial.Color);
                // A solid material skips CreateBrush; a brush is made if either the state color's
                // high byte or the alpha of the material-derived brush color is nonzero, otherwise
                // null.
                if ((color & 0xFF000000) != 0 || brushColor.A != 0) return new SolidElementBrushFragmentDirect2D1(color, brushColor);
                else return null;
            }
            var param = new ElementBrushParameterDirect2D1(this, modifier, states, color, getBounds);
            // Other materials build their own fragment from the parameter bundle; the cast throws
            // if the result is not an ElementBrushFragmentDirect2D1, and a null result falls back
            // to the plain state color brush.
            var brushFragment = (ElementBrushFragmentDirect2D1)material.CreateBrush(param);
            if (brushFragment != null) return brushFragment;
            return CreateStateColorBrush(states);
        }
        /// <summary>
        /// Pen counterpart of the eraser brush: solid (null dashes), in the opaque background
        /// color, keeping the given thickness.
        /// </summary>
        private ElementPenFragmentDirect2D1 CreateDynamicPen(double thickness)
        {
            Color color = View.EnabledBackground.Color;
            color.A = byte.MaxValue;
            return ElementPenFragmentDirect2D1.Create(thickness, null, color);
        }
        public ElementPenFragmentDirect2D1 CreateSystemPen(Color color)
        {
            // Unlike the brush factories, transparency is checked first, so a transparent color
            // returns null even for an invisible block.
            if (color.A == 0) return null;
            if (!ReferentialBlock.IsVisible)
            {
                var thickness2 = View.SystemForegroundPenThickness;
                return CreateDynamicPen(thickness2);
            }
            var thickness1 = View.SystemBackgroundPenThickness;
            var thickness0 = View.SystemForegroundPenThickness;
            Color outlineColor = View.EnabledBackground.Color;
            Color fillColor = color;
            outlineColor.A = byte.MaxValue;
            // The visible case passes both system thicknesses, the opaque background color as the
            // outline color and the requested color as the fill color.
            return new ElementPenFragmentDirect2D1(thickness1, thickness0, null, outlineColor, fillColor);
        }
        public ElementPenFragmentDirect2D1 CreateAssistantPen()
        {
            Color color = GetAssistantPenColor();
            return CreateSystemPen(color);
        }
        public ElementPenFragmentDirect2D1 CreateHighlightedPen()
        {
            Color color = GetHighlightedPenColor();
            return CreateSystemPen(color);
        }
        private ElementPenFragmentDirect2D1 CreatePen(double thickness, double[] dashes, Color color)
        {
            // A non-null but empty dash array yields null, while null dashes pass through; an
            // invisible block keeps the thickness but drops the dashes and the color.
            if (thickness == 0) return null;
            if (dashes != null && dashes.Length == 0) return null;
            if (color.A == 0) return null;
            if (!ReferentialBlock.IsVisible) return CreateDynamicPen(thickness);
            return new ElementPenFragmentDirect2D1(thickness, dashes, color);
        }
        public ElementPenFragmentDirect2D1 CreatePen(ElementStates states, uint? thickness, uint? dashStyle, uint color, Material material)
        {
            // A material whose frame is hidden suppresses the pen before any color lookup.
            if (material != null && !material.FrameIsVisible)
                return null;
            Color penColor = GetPenColor(states, thickness, dashStyle, color);
            if (penColor.A == 0) return null;
            // Highlighted or Specified states return the system pen before thickness and dashes
            // are looked at, so a zero thickness or empty dashes never give null for them.
            if ((states & ElementStates.Highlighted) != 0)
                return CreateSystemPen(penColor);
            if ((states & ElementStates.Specified) != 0)
                return CreateSystemPen(penColor);
            double dblThickness = GetPenThickness(states, thickness);
            if (dblThickness == 0) return null;
            double[] dashes = GetPenDashStyle(states, dashStyle, dblThickness);
            if (dashes != null && dashes.Length == 0)
                return null;
            return CreatePen(dblThickness, dashes, penColor);
        }
        public ElementPenFragmentDirect2D1 CreatePen(ElementStates states, uint? thickness, uint? dashStyle, uint color)
        {
            return CreatePen(states, thickness, dashStyle, color, null);
        }
        public ElementPenFragmentDirect2D1 CreateThinSolidPen(ElementStates states, uint color, Material material)
        {
            if (material != null && !material.FrameIsVisible)
                return null;
            Color penColor = GetPenColor(states, color);
            if (penColor.A == 0) return null;
            if ((states & ElementStates.Highlighted) != 0)
                return CreateSystemPen(penColor);
            if ((states & ElementStates.Specified) != 0)
                return CreateSystemPen(penColor);
            // A null thickness lets GetPenThickness choose from the states alone, and no dash
            // style is applied, so the pen is solid.
            double thickness = GetPenThickness(states, null);
            if (thickness == 0) return null;
            return CreatePen(thickness, null, penColor);
        }
        public ElementPenFragmentDirect2D1 CreateThinSolidPen(ElementStates states, uint color)
        {
            return CreateThinSolidPen(states, color, null);
        }
        protected ElementDrawContextDirect2D1(RenderTarget2D renderTarget, ElementDrawMethod method, bool drawsDumbly)
            : base(renderTarget, method, drawsDumbly)
        {
        }
        public RenderTargetDirect2D1 RenderTarget
        {
            // Hides the base property with a typed one; the cast throws if the base target is not
            // a RenderTargetDirect2D1.
            get { return (RenderTargetDirect2D1)(base.RenderTarget); }
        }
        public ImagingFactory ImagingFactory
        {
            get { return RenderTarget.RenderContext.ImagingFactory; }
        }
    }
}
