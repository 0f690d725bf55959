/*
 * Draws a circular arc element through GDI. The public Draw uses the optional matrix to pick a
 * path: a circular arc stays here, an elliptical one goes to the elliptical arc drawer. A circular
 * arc is first made safe by the context and may be drawn under a pushed translation with a point
 * shift. It is then stroked with a pen created and disposed per call, inside an eraser bracket.
 * DrawClippedArc lets other code stroke only the parts of an arc inside a viewport rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Graphics.Gdi;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class ArcElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
    {

        /// <summary>
        /// Pen description: a GDI pen is created from it on every draw, and its IsEraser flag sets
        /// the eraser mode.
        /// </summary>
        private readonly ElementPenFragmentGdi2D pen;
        private readonly Matrix2D? matrix;
        private readonly Arc2D arc;


        public ArcElementDrawFragmentGdi2D(
            ElementPenFragmentGdi2D pen, Matrix2D? matrix, Arc2D arc)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.arc = arc;
        }


        /// <summary>
        /// When the arc cannot be converted to GDI bounds and angles, nothing is drawn; otherwise
        /// DrawArc is handed to pen.Draw as a delegate.
        /// </summary>
        internal static void DrawArcOutline(
            ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen, Arc2D arc)
        {
            System.Drawing.Graphics graphics = context.Graphics;
            RectangleF bounds;
            float startAngle, sweepAngle;
            if (!GdiGeometryExtensions.GetGdiArcBounds(arc, out bounds, out startAngle, out sweepAngle))
            { return; }
            pen.Draw(context, x => graphics.DrawArc(x, bounds, startAngle, sweepAngle));
        }

        internal static void DrawClippedArc(
            ElementDrawFragmentContextGdi2D context, Rect2D? viewportClipRect,
            ElementPenGdi2D pen, Arc2D arc, Vector2? pointShift)
        {
            if (viewportClipRect != null)
            {
                Rect2D value = viewportClipRect.Value;
                // The clip is computed before the shift, so the rectangle is tested against the
                // unshifted arc; each remaining angle range becomes one sub-arc with the arc's
                // center and radius.
                ClipResult<AngleRange> clip = Arc2D.Clip(arc, value);
                if (clip.Remains.Count == 0)
                { return; }
                if (pointShift != null)
                {
                    // The shift comes before the sub-arcs are built, so every sub-arc uses the
                    // shifted center.
                    arc.Center += pointShift.Value;
                }
                List<AngleRange> remains = clip.Remains;
                {
                    IEnumerable<Arc2D> se = remains.Select(
                        x => new Arc2D(arc.Center, arc.Radius, x));
                    foreach (Arc2D arc_ in se)
                    { DrawArcOutline(context, pen, arc_); }
                }
            }
            else
            {
                if (pointShift != null)
                {
                    arc.Center += pointShift.Value;
                }
                DrawArcOutline(context, pen, arc);
            }
        }

        private static void Draw(
            ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen,
            ElementDrawFragmentContext2D.SafeArc arc)
        {
            // A trimmed arc is stroked as line segments: each piece in Arcs gets a division count
            // from the context's PseudoDifference and is flattened to a polyline. An untrimmed arc
            // uses the exact GDI arc.
            if (arc.Trims != null)
            {
                double differenceRadius = context.PseudoDifference;
                foreach (Arc2D arc2 in arc.Arcs)
                {
                    int divCount = arc2.GetPseudoDivisionCount(differenceRadius);
                    Polyline2D polyline = arc2.GetPseudoPolyline(divCount);
                    System.Drawing.Graphics graphics = context.Graphics;
                    PointF[] points = polyline.Points.Select(
                        x => GeometryConverter.ToGdi(x)).ToArray();
                    pen.Draw(context, x => graphics.DrawLines(x, points));
                }
            }
            else
            { DrawArcOutline(context, pen, arc.Arc); }
        }

        private void Draw(
            ElementDrawFragmentContextGdi2D context, ElementDrawFragmentContext2D.SafeArc arc,
            Vector2 thickness, Vector2? pointShift)
        {
            if (pointShift != null)
            { arc.Translate(pointShift.Value); }
            DrawRestrictionGdi2D restriction = context.GetDrawRestriction(thickness);
            // NoDraw is cleared before CreatePen; a null pen still skips drawing.
            restriction &= ~DrawRestrictionGdi2D.NoDraw;
            ElementPenGdi2D pen = context.CreatePen(this.pen, restriction);
            if (pen == null)
            { return; }
            using (pen)
            {
                // The eraser mode is ended in finally even if drawing throws, and the pen is
                // disposed after that.
                context.BeginEraser(this.pen.IsEraser);
                try
                { Draw(context, pen, arc); }
                finally
                { context.EndEraser(); }
            }
        }

        private void Draw(ElementDrawFragmentContextGdi2D context, Arc2D arc)
        {
            // A null safe arc means the context rejected the arc. The bounds of the safe arc give
            // the translation origin and the thickness used for the pen restriction.
            ElementDrawFragmentContext2D.SafeArc safeArc = context.GetSafeArc(arc, pen);
            if (safeArc == null)
            { return; }
            Rect2D bounds = safeArc.Bounds;
            Vector2 origin = bounds.Center;
            Vector2 thickness = bounds.Size;
            Vector2 pointShift;
            // The shift is applied only when a translation is pushed, and the translation is
            // popped in finally.
            Matrix2D? transform =
                context.GetSuitableTranslation(origin, out pointShift);
            if (transform != null)
            {
                context.PushTransform(transform.Value);
                try
                { Draw(context, safeArc, thickness, pointShift); }
                finally
                { context.PopTransform(); }
            }
            else
            { Draw(context, safeArc, thickness, null); }
        }

        public override void Draw(ElementDrawFragmentContextGdi2D context)
        {
            int drawingMethodNumber = 0;
            Arc2D myArc = arc;
            EllipticalArc2D myellipticArc = default(EllipticalArc2D);
            if (matrix != null)
            {
                // The returned number selects the path: 0 draws myArc as a circular arc, 1 draws
                // myellipticArc as an elliptical arc, and any other value draws nothing.
                drawingMethodNumber = Arc2D.TransformSuitably(arc, matrix.Value, out myArc, out myellipticArc);
            }
            switch (drawingMethodNumber)
            {
                case 0:
                    {
                        Draw(context, myArc);
                        break;
                    }
                case 1:
                    {
                        EllipticalArcElementDrawFragmentGdi2D.DrawArcTranslated(context, pen, myellipticArc);
                        break;
                    }
            }
        }

    }
}
