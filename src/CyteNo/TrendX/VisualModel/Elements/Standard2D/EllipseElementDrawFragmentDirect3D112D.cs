/*
 * Draws an ellipse with a brush and a pen, applying an optional matrix first. DrawEllipseElement
 * is the shared entry point. The circle fragment also calls it when a matrix turns a circle into
 * an ellipse. It tests a size based on the ellipse's Radius against the context. Ellipses that
 * pass are drawn natively around an optional context-chosen translation, and the rest become a
 * pseudo polygon for the polygon fragment. Only the brush takes part in resource keeping.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class EllipseElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        readonly ElementBrushFragmentDirect3D112D brush;
        readonly ElementPenFragmentDirect3D112D pen;
        readonly Matrix2D? matrix;
        readonly Ellipse2D ellipse;

        public EllipseElementDrawFragmentDirect3D112D(ElementBrushFragmentDirect3D112D brush,
            ElementPenFragmentDirect3D112D pen, Matrix2D? matrix, Ellipse2D ellipse)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.ellipse = ellipse;
        }

        /// <summary>
        /// True when there is no brush, otherwise the brush's own answer. The pen is not involved.
        /// </summary>
        public override Boolean KeepResources()
        {
            var kept = true;
            if (brush != null) kept &= brush.KeepResources();
            return kept;
        }

        public override void UnkeepResources()
        {
            // Releases only what KeepResources asked the brush to keep.
            if (brush != null) brush.UnkeepResources();
        }

        static void DrawDirectly(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Ellipse2D ellipse)
        {
            var center = ellipse.Center;
            var translation = context.GetSuitableTranslation(center);

            var restriction = context.GetDrawRestriction(pen);
            // The translation is passed in here as well as used below, so the brush and pen are
            // built for the shifted drawing.
            using (var brushAndPen = context.CreateBrushAndPen(brush, pen, center, restriction, translation))
            {
                // Returns before any transform is pushed, so a null brush-and-pen leaves the
                // context unchanged.
                if (brushAndPen == null) return;

                if (translation != null)
                {
                    context.PushTransform(-translation.Value);
                    // The centre is shifted by the translation and the pushed transform by its
                    // negation, so the offsets are meant to cancel.
                    ellipse.Center = ellipse.Center + translation.Value;
                }

                // The finally block keeps Push and Pop paired even if DrawEllipse throws.
                try { context.DrawEllipse(brushAndPen, ellipse); }
                finally { if (translation != null) context.PopTransform(); }
            }
        }

        static void DrawAsPolygon(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Ellipse2D ellipse)
        {
            var polygon = PseudoGeometryExtensions.ToPseudoPolygon(ellipse, context);
            PolygonElementDrawFragmentDirect3D112D.DrawPolygonBrushAndPen(context, brush, pen, polygon);
        }

        static Boolean IsSafe(ElementDrawFragmentContextDirect3D112D context, Ellipse2D ellipse)
        {
            // Same tenfold-diameter rule as the circle fragment: a Radius of 3 gives 3 * 2 * 10 =
            // 60 for the context to check.
            var size = ellipse.Radius * 2.0 * 10.0;
            return context.IsSafeSize(size);
        }

        /// <summary>
        /// Internal because the circle fragment calls it for circles that a matrix turns into
        /// ellipses.
        /// </summary>
        internal static void DrawEllipseElement(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Ellipse2D ellipse)
        {
            if (IsSafe(context, ellipse)) DrawDirectly(context, brush, pen, ellipse);
            else DrawAsPolygon(context, brush, pen, ellipse);
        }

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            var target = this.ellipse;
            // The matrix is applied before the size test, so the test sees the transformed
            // ellipse.
            if (matrix != null) target.Transform(matrix.Value);
            DrawEllipseElement(context, brush, pen, target);
        }
    }
}
