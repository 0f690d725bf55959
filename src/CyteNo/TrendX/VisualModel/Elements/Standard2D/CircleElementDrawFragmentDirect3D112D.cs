/*
 * Draws a circle with a brush and a pen, applying an optional matrix first. Draw asks
 * Circle2D.TransformSuitably how the matrix maps the circle. Result 0 keeps a circle, and result 1
 * yields an ellipse that the ellipse fragment draws instead. Circles that pass a size test against
 * the context are drawn natively, possibly around a context-chosen translation. The rest become a
 * pseudo polygon drawn by the polygon fragment. Only the brush takes part in resource keeping.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class CircleElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        readonly ElementBrushFragmentDirect3D112D brush;
        readonly ElementPenFragmentDirect3D112D pen;
        readonly Matrix2D? matrix;
        readonly Circle2D circle;

        public CircleElementDrawFragmentDirect3D112D(ElementBrushFragmentDirect3D112D brush,
            ElementPenFragmentDirect3D112D pen, Matrix2D? matrix, Circle2D circle)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.circle = circle;
        }

        /// <summary>
        /// Returns true when there is no brush and otherwise passes on the brush's answer. The pen
        /// is never asked to keep resources.
        /// </summary>
        public override Boolean KeepResources()
        {
            var kept = true;
            if (brush != null) kept &= brush.KeepResources();
            return kept;
        }

        /// <summary>
        /// Mirrors KeepResources: only a non-null brush is released.
        /// </summary>
        public override void UnkeepResources()
        {
            if (brush != null) brush.UnkeepResources();
        }

        static void DrawDirectly(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Circle2D circle)
        {
            var center = circle.Center;
            // Unlike the Bezier path, the translation is worked out before the brush and pen are
            // created. It is then handed to CreateBrushAndPen together with the centre.
            var translation = context.GetSuitableTranslation(center);

            var restriction = context.GetDrawRestriction(pen);
            using (var brushAndPen = context.CreateBrushAndPen(brush, pen, center, restriction, translation))
            {
                // A null result means there is nothing to fill or stroke, so no transform is
                // pushed and nothing is drawn.
                if (brushAndPen == null) return;

                if (translation != null)
                {
                    // The centre moves by the translation while the transform moves by its
                    // negation, so the offsets are meant to cancel.
                    context.PushTransform(-translation.Value);
                    circle.Center = circle.Center + translation.Value;
                }

                // The transform is popped only if one was pushed, even when DrawCircle throws.
                try { context.DrawCircle(brushAndPen, circle); }
                finally { if (translation != null) context.PopTransform(); }
            }
        }

        static void DrawAsPolygon(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Circle2D circle)
        {
            var polygon = PseudoGeometryExtensions.ToPseudoPolygon(circle, context);
            PolygonElementDrawFragmentDirect3D112D.DrawPolygonBrushAndPen(context, brush, pen, polygon);
        }

        static Boolean IsSafe(ElementDrawFragmentContextDirect3D112D context, Circle2D circle)
        {
            // The size tested is ten times the diameter. For radius 5 the context checks 5 * 2 *
            // 10 = 100.
            var size = circle.Radius * 2.0 * 10.0;
            return context.IsSafeSize(size);
        }

        /// <summary>
        /// Private, unlike the ellipse and Bezier entry points, since only Draw uses it here.
        /// </summary>
        static void DrawCircleElement(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Circle2D circle)
        {
            if (IsSafe(context, circle)) DrawDirectly(context, brush, pen, circle);
            else DrawAsPolygon(context, brush, pen, circle);
        }

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            // Kind 0 means the shape is still a circle. Without a matrix it stays 0, and the
            // stored circle is drawn.
            var kind = 0;
            var transformedCircle = circle;
            var transformedEllipse = default(Ellipse2D);
            if (matrix != null)
                kind = Circle2D.TransformSuitably(circle, matrix.Value, out transformedCircle, out transformedEllipse);
            // Values other than 0 and 1 match no case, so nothing is drawn.
            switch (kind)
            {
                case 0:
                    DrawCircleElement(context, brush, pen, transformedCircle);
                    break;

                case 1:
                    // This goes through DrawEllipseElement, so the ellipse gets that fragment's
                    // own size test and polygon fallback.
                    EllipseElementDrawFragmentDirect3D112D.DrawEllipseElement(context, brush, pen, transformedEllipse);
                    break;
            }
        }
    }
}
