/*
 * Draws a cubic Bezier element through GDI. The public Draw transforms the bezier by the optional
 * matrix. The center of its rough bounds is used to ask the context for a translation, and their
 * size serves as the thickness. The curve is then stroked with a pen created per call, inside an
 * eraser bracket. A size the context accepts as safe is drawn exactly with DrawBezier; otherwise
 * the curve is flattened and drawn as clipped line segments.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Drawing;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class BezierElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
    {

        private readonly ElementPenFragmentGdi2D pen;
        private readonly Matrix2D? matrix;
        private readonly Bezier2D bezier;



        public BezierElementDrawFragmentGdi2D(
            ElementPenFragmentGdi2D pen, Matrix2D? matrix, Bezier2D bezier)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.bezier = bezier;
        }


        /// <summary>
        /// GetGdiBezierPoints supplies the four GDI points, and DrawBezier is handed to pen.Draw as
        /// a delegate.
        /// </summary>
        internal static void DrawBezierOutline(
            ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen, Bezier2D bezier)
        {
            System.Drawing.Graphics graphics = context.Graphics;
            PointF startPoint, controlPoint1, controlPoint2, endPoint;
            GdiGeometryExtensions.GetGdiBezierPoints(bezier, out startPoint, out controlPoint1, out controlPoint2, out endPoint);
            pen.Draw(context, x => graphics.DrawBezier(x, startPoint, controlPoint1, controlPoint2, endPoint));
        }

        internal static void DrawClippedBezier(
            ElementDrawFragmentContextGdi2D context, Rect2D? viewportClipRect,
            ElementPenGdi2D pen, Bezier2D bezier, Vector2? pointShift)
        { 
            // Flattens with a fixed division count of 100 whatever the curve's size. Each edge
            // goes to the line drawer with the clip rectangle and pointShift.
            Polyline2D polyline = bezier.GetPseudoPolyline(100);
            foreach (Line2D line in polyline.Edges)
            {
                LineElementDrawFragmentGdi2D.DrawClipped(context, viewportClipRect, pen, line, pointShift, true);
            }
        }

        private void Draw(
            ElementDrawFragmentContextGdi2D context, Bezier2D bezier,
            Vector2 thickness, Vector2? pointShift)
        {
            DrawRestrictionGdi2D restriction = context.GetDrawRestriction(thickness);
            // NoDraw is cleared before CreatePen; a null pen means nothing is drawn.
            restriction &= ~DrawRestrictionGdi2D.NoDraw;
            ElementPenGdi2D pen = context.CreatePen(this.pen, restriction);
            if (pen == null)
            { return; }
            using (pen)
            {
                context.BeginEraser(this.pen.IsEraser);
                try
                {
                    // On the exact path the shift is added to the origin here. On the flattened
                    // path the shift is not applied here; it is passed on with the viewport clip
                    // rectangle taken from the pen.
                    if (context.IsSafeSize(thickness))
                    {
                        if (pointShift != null)
                        {
                            bezier.Origin += pointShift.Value;
                        }
                        DrawBezierOutline(context, pen, bezier);
                    }
                    else
                    {
                        Rect2D? viewportClipRect =
                            context.GetViewportClipRect(this.pen);
                        DrawClippedBezier(context, viewportClipRect, pen, bezier, pointShift);
                    }
                }
                finally
                { context.EndEraser(); }
            }
        }

        public override void Draw(ElementDrawFragmentContextGdi2D context)
        {
            Bezier2D myBezier = bezier;
            if (matrix != null)
            {
                // The matrix is applied before the bounds are read, so the origin and thickness
                // describe the transformed curve.
                myBezier.Transform(matrix.Value);
            }
            Vector2 thickness;
            Vector2 pointShift;
            Rect2D myBounds = myBezier.RoughBounds;
            Vector2 origin = myBounds.Center;
            thickness = myBounds.Size;
            // A translation that is pushed is popped in finally even if drawing throws. pointShift
            // is passed only in that case, and null otherwise.
            Matrix2D? transform =
                context.GetSuitableTranslation(origin, out pointShift);
            if (transform != null)
            {
                context.PushTransform(transform.Value);
                try
                {
                    Draw(context, myBezier, thickness, pointShift);
                }
                finally
                {
                    context.PopTransform();
                }
            }
            else
            {
                Draw(context, myBezier, thickness, null);
            }
        }
    }
}
