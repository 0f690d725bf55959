/*
 * Helpers for drawing terminal shapes on Direct2D elements. GetAppearance looks up a terminal's
 * device geometry and whether it clips and fills, and skips terminals outside the viewport clip.
 * CreateTransformedGeometry places that geometry at a point with a size and angle.
 * CreateClipGeometry cuts the clipping terminals out of the element's widened bounds.
 * PushClipLayer and PopClipLayer bracket drawing with that clip and must get the same clipGeom so
 * that a null skips both.
 */
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.Math.Geometry;

using CyteNo.TrendX.Math.Geometry2D;

using CyteNo.TrendX.Graphics.Direct2D1;

using CyteNo.TrendX.VisualModel;



namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
    public abstract class TerminalElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        protected static void GetAppearance(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            TerminalType type,
            Vector2 point,
            double size,
            out bool clips, out bool fills, out Geometry geom)
        {
            // Outputs are reset first, so every early return leaves no geometry and both flags
            // false, and the caller draws nothing for this terminal.
            clips = fills = false;
            geom = null;

            if (type == TerminalType.None)
                return;

            {
                // A null clip rect means no viewport clipping applies, so the bounds test is
                // skipped.
                Rect2D? clipRect = context.GetViewportClipRect(pen);
                if (clipRect != null)
                {
                    // Bounds start as an empty rect at the terminal point and are grown by size,
                    // so a terminal that only partly overlaps the viewport is still drawn.
                    Rect2D elemBounds = new Rect2D(point, Vector2.Zero);
                    elemBounds.Inflate(size);

                    Rect2D rect = clipRect.Value;
                    if (!rect.IntersectsWith(elemBounds))
                        return;
                }
            }

            DeviceRenderContext rndrCntxt = context.RenderContext;
            // The render context supplies the clip and fill flags together with the geometry for
            // this terminal type.
            geom = rndrCntxt.GetTerminalDeviceGeometry(type, out clips, out fills);
        }


        protected static Geometry CreateTransformedGeometry(
            ElementDrawFragmentContextDirect2D1 context,
            Geometry geom,
            Vector2 point, double size, double angle)
        {
            Matrix2D matRoot;

            {
                // A null geometry, for example from a skipped terminal, yields null.
                if (geom == null)
                    return null;

                // The matrix is built as scaling, then rotation (left out when angle is exactly
                // zero), then translation to point.
                matRoot = Matrix2D.Scaling(size);

                if (angle != 0.0)
                    matRoot *= Matrix2D.Rotation(angle);
            }

            matRoot *= Matrix2D.Translation(point);

            Matrix3x2F matD2 = GeometryConverter.ToDirect2D(matRoot);
            // A new transformed geometry is returned and geom itself is not changed.
            return context.D2dFactory.CreateTransformedGeometry(geom, matD2);
        }


        protected static Geometry CreateClipGeometry(
            ElementDrawFragmentContextDirect2D1 context,
            Rect2D? elementBounds,
            double penThickness,
            bool term0Clips, Geometry term0Geom,
            bool term1Clips, Geometry term1Geom)
        {
            if (elementBounds == null)
                return null;

            if (!term0Clips && !term1Clips)
                return null;

            // Halving and then doubling leaves the full pen thickness, so a pen of 4 widens the
            // bounds by 4.
            double expSize = penThickness / 2.0 * 2.0;
            Rect2D rect2d = Rect2D.Inflate(elementBounds.Value, expSize);
            RectF clipRect = GeometryConverter.ToDirect2D(rect2d);

            {
                // A slot stays null when its terminal does not clip, and nulls are filtered out
                // below.
                Geometry[] geoms = new Geometry[2];
                if (term0Clips)
                    geoms[0] = term0Geom;
                if (term1Clips)
                    geoms[1] = term1Geom;
                IEnumerable<Geometry> geomsEnum = geoms.Where(geom => (geom != null));

                PathGeometry outPathGeom = context.D2dFactory.CreatePathGeometry();

                try
                {
                    using (GeometrySink geomSink = outPathGeom.Open())
                    {
                        using (Geometry geomRect = context.D2dFactory.CreateRectangleGeometry(clipRect))
                        using (Geometry geomExclusion = context.D2dFactory.CreateGeometryGroup(FillMode.Winding, geomsEnum))
                        {
                            // Exclude removes the union of the clipping terminal shapes from the
                            // widened rectangle, with 0.02 as the flattening tolerance.
                            geomRect.CombineWithGeometry(geomExclusion, CombineMode.Exclude, geomSink, 0.02f);
                        }
                        // The sink must be closed before the path geometry holds a usable figure.
                        geomSink.Close();
                    }
                }
                catch
                {
                    // On any failure the path is disposed and null is returned, so Push and Pop do
                    // nothing and drawing goes ahead unclipped.
                    outPathGeom.Dispose();
                    return null;
                }
                return outPathGeom;
            }
        }


        protected static void PushClipLayer(ElementDrawFragmentContextDirect2D1 context, Geometry clipGeom)
        {
            if (clipGeom == null)
                return;

            RenderTarget target = context.D2dRenderTarget;

            using (Layer layer = target.CreateLayer())
            {
                // The content bounds cover the whole float range, so only the geometric mask
                // limits drawing, and it is applied aliased at full opacity.
                LayerParameters p = new LayerParameters(
                    new RectF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue),
                    clipGeom, AntiAliasMode.Aliased,
                    Matrix3x2F.Identity, 1.0f, null, LayerOptions.None
                );

                target.PushLayer(p, layer);
            }
        }


        protected static void PopClipLayer(ElementDrawFragmentContextDirect2D1 context, Geometry clipGeom)
        {
            // This null check mirrors PushClipLayer's, which keeps pushes and pops balanced.
            if (clipGeom == null)
                return;

            RenderTarget target = context.D2dRenderTarget;

            // Errors from popping the layer are ignored.
            try { target.PopLayer(); }
            catch { }
        }

    }
}
