/*
 * Draws an open polyline through WPF with a pen only and no fill. The public Draw applies the
 * optional matrix to a copy of the stored polyline and asks the context for a safe polyline. It
 * may push a translation transform, and the instance Draw then shifts the points, creates the pen
 * and hands off to the static Draw. That method strokes either each edge separately or the whole
 * point list in one call.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class PolylineElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        private readonly ElementPenFragmentWpf2D pen;

        private readonly Matrix2D? matrix;

        private readonly Polyline2D polyline;

        /// <summary>
        /// An edge list means the safe polyline was split into separate segments, so each segment
        /// is drawn on its own. Otherwise the full point list is stroked in one call.
        /// </summary>
        private static void Draw(ElementDrawFragmentContextWpf2D context, ElementPenWpf2D elementPen, ElementDrawFragmentContext2D.SafePolyline safePolyline)
        {
            if (safePolyline.Edges != null)
            {
                Line2D[] edges = safePolyline.Edges;
                for (int index = 0; index < edges.Length; index++)
                {
                    Line2D line2D = edges[index];
                    elementPen.DrawLine(context, line2D, true, null);
                }
            }
            else
            {
                elementPen.DrawPolyline(context, safePolyline.Polyline.Points, false, true, null);
            }
        }

        /// <summary>
        /// Translates the points before the pen is created; a null pen from CreatePen means nothing
        /// is drawn.
        /// </summary>
        private void Draw(ElementDrawFragmentContextWpf2D context, ElementDrawFragmentContext2D.SafePolyline safePolyline, Vector2 size, Vector2? translation)
        {
            if (translation.HasValue)
            {
                safePolyline.Translate(translation.Value);
            }

            DrawRestrictionWpf2D restriction = context.GetDrawRestriction(size);
            // Clearing the solid-pen flag keeps any dash style of the pen, as in the polygon
            // drawer.
            restriction &= ~DrawRestrictionWpf2D.SolidPen;
            ElementPenWpf2D elementPenWpf2D = context.CreatePen(pen, restriction);

            if (elementPenWpf2D != null)
            {
                Draw(context, elementPenWpf2D, safePolyline);
            }
        }

        public override void Draw(ElementDrawFragmentContextWpf2D context)
        {
            // The matrix is applied at draw time to a copy of the stored polyline.
            Polyline2D shape = matrix.HasValue ? polyline.Clone() : polyline;

            if (matrix.HasValue)
            {
                shape.Transform(matrix.Value);
            }

            // A null result means there is nothing to draw.
            ElementDrawFragmentContext2D.SafePolyline safePolyline = context.GetSafePolyline(shape, pen);

            if (safePolyline != null)
            {
                Rect2D bounds = safePolyline.Bounds;
                Vector2 center = bounds.Center;
                Vector2 size = bounds.Size;
                Matrix2D? transform = context.GetSuitableTranslation(center, out Vector2 translation);

                if (transform.HasValue)
                {
                    // The pushed transform and the translation passed on cancel out, and
                    // PopTransform in finally keeps the stack balanced even if drawing throws.
                    context.PushTransform(transform.Value);

                    try
                    {
                        Draw(context, safePolyline, size, translation);
                    }
                    finally
                    {
                        context.PopTransform();
                    }
                }
                else
                {
                    Draw(context, safePolyline, size, null);
                }
            }
        }

        public PolylineElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, Matrix2D? matrix, Polyline2D polyline)
        {
            this.pen = pen;
            this.matrix = matrix;
            // Stores a private copy so later changes to the caller's polyline do not affect
            // drawing.
            this.polyline = polyline.Clone();
        }
    }
}
