/*
 * Draws a stored Bezier curve with a pen, applying an optional matrix first. Draw transforms the
 * curve and passes it to DrawBezierElement. That method checks the curve's rough bounds against
 * the context. Curves that pass are stroked natively. Larger ones are flattened into a pseudo
 * polyline and drawn by the polyline fragment. The native path may move the curve by a translation
 * the context picks and push the opposite transform around the draw call.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class BezierElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        readonly ElementPenFragmentDirect3D112D pen;
        /// <summary>
        /// Null means the curve is drawn in its stored coordinates.
        /// </summary>
        readonly Matrix2D? matrix;
        readonly Bezier2D bezier;

        public BezierElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen,
            Matrix2D? matrix, Bezier2D bezier)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.bezier = bezier;
        }

        static void DrawDirectly(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, Bezier2D bezier)
        {
            var restriction = context.GetDrawRestriction(pen);
            // The pen is built under the context's restriction for this pen. A null pen means
            // nothing can be stroked, so the method returns without drawing, and the using block
            // disposes any pen that was created.
            using (var elementPen = context.CreatePen(pen, restriction))
            {
                if (elementPen == null) return;

                // The translation is picked from the centre of the rough bounds. When there is
                // one, the curve is moved by it while the pushed transform is its negation, so the
                // two offsets are meant to cancel.
                var translation = context.GetSuitableTranslation(bezier.RoughBounds.Center);
                if (translation != null)
                {
                    context.PushTransform(-translation.Value);
                    bezier.Origin = bezier.Origin + translation.Value;
                }

                // The finally block pops only when a transform was pushed, which keeps the
                // context's transform stack balanced even if DrawBezier throws.
                try { context.DrawBezier(elementPen, bezier); }
                finally { if (translation != null) context.PopTransform(); }
            }
        }

        static void DrawAsPolyline(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, Bezier2D bezier)
        {
            var polyline = PseudoGeometryExtensions.ToPseudoPolyline(bezier, context);
            PolylineElementDrawFragmentDirect3D112D.DrawPolyline(context, pen, polyline);
        }

        static Boolean IsSafe(ElementDrawFragmentContextDirect3D112D context, Bezier2D bezier)
        {
            var size = bezier.RoughBounds.Size;
            // Safety is judged only on the size of the rough bounds, not on the exact curve.
            return context.IsSafeSize(size);
        }

        /// <summary>
        /// Internal so other fragments can reuse the same size test and polyline fallback.
        /// </summary>
        internal static void DrawBezierElement(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, Bezier2D bezier)
        {
            if (IsSafe(context, bezier)) DrawDirectly(context, pen, bezier);
            else DrawAsPolyline(context, pen, bezier);
        }

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            var target = bezier;
            if (matrix != null) target.Transform(matrix.Value);
            DrawBezierElement(context, pen, target);
        }
    }
}
