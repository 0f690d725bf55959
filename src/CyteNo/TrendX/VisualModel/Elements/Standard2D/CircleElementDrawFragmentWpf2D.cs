/*
 * Draws a circle, filled by a brush and stroked by a pen. With a matrix,
 * Circle2D.TransformSuitably returns an order. Order 0 keeps a circle and draws it through the
 * circle path; order 1 passes the resulting ellipse to the ellipse fragment; any other order draws
 * nothing. The circle path asks the context for a SafeArc, and a null result skips drawing. It
 * then picks a translation from the arc bounds center. DrawWithArc draws the whole circle as one
 * geometry when there are no trims, otherwise it strokes each arc as a polyline.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class CircleElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        readonly ElementBrushFragmentWpf2D brush;
        readonly ElementPenFragmentWpf2D pen;
        readonly Matrix2D? matrix;
        readonly Circle2D circle;
        public CircleElementDrawFragmentWpf2D
            (ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen,
            Matrix2D? matrix, Circle2D circle)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.circle = circle;
        }
        private static void DrawWithArc(ElementDrawFragmentContextWpf2D context,
            ElementBrushAndPenWpf2D brushAndPen, ElementDrawFragmentContext2D.SafeArc safeArc)
        {
            var drawingContext = context.DrawingContext;
            // With no trims, the full circle is drawn as a single WPF geometry with both fill and
            // stroke.
            if (safeArc.Trims == null)
            {
                var circleGeometry = safeArc.Circle.GetWindowsGeometry();
                brushAndPen.Draw(context, (brush, pen) => drawingContext.DrawGeometry(brush, pen, circleGeometry));
                return;
            }
            // With trims, only the arcs are stroked and the fill is dropped, so without a pen
            // there is nothing to draw.
            if (brushAndPen.Pen == null)
                return;
            var diff = context.PseudoDifference;
            foreach (var arc in safeArc.Arcs)
            {
                // The division count is chosen per arc from the context's PseudoDifference.
                var pseudoDivision = arc.GetPseudoDivisionCount(diff);
                var pseudoPolyline = arc.GetPseudoPolyline(pseudoDivision);
                var geometry = pseudoPolyline.GetWindowsGeometry();
                brushAndPen.Pen.Draw(context, pen => drawingContext.DrawGeometry(null, pen, geometry));
            }
        }
        void Draw(ElementDrawFragmentContextWpf2D context,
            ElementDrawFragmentContext2D.SafeArc safeArc, Vector2 drawingLoss, Vector2? addedOrigin)
        {
            // The brush origin is the arc center, read before the safe arc is translated below.
            var origin = safeArc.Arc.Center;
            var restriction = context.GetDrawRestriction(drawingLoss) & (~DrawRestrictionWpf2D.SolidPen);
            var brushAndPen = context.CreateBrushAndPen(brush, pen, origin, restriction, addedOrigin);
            if (brushAndPen == null)
                return;
            // CreateBrushAndPen already received addedOrigin separately, so the arc is moved only
            // after the brush and pen exist.
            if (addedOrigin.HasValue)
                safeArc.Translate(addedOrigin.Value);
            DrawWithArc(context, brushAndPen, safeArc);
        }
        void Draw(ElementDrawFragmentContextWpf2D context, Circle2D edit)
        {
            Vector2 loss;
            Matrix2D? addedTransform;
            var safeArc = context.GetSafeArc(edit, pen);
            if (safeArc == null)
                return;
            var rect = safeArc.Bounds;
            var center = rect.Center;
            var size = rect.Size;
            addedTransform = context.GetSuitableTranslation(center, out loss);
            if (addedTransform.HasValue)
            {
                context.PushTransform(addedTransform.Value);
                try
                {
                    Draw(context, safeArc, size, loss);
                }
                finally { context.PopTransform(); }
            }
            else { Draw(context, safeArc, size, null); }
		}
        public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
            // Order starts at 0, so without a matrix the stored circle is drawn as it is. Unuse
            // keeps its default and is read only in case 1.
            int order = 0;
            var parameter = this.circle;
            var unuse = default(Ellipse2D);
            var matrix = this.matrix;
            if (matrix.HasValue)
                order = Circle2D.TransformSuitably(this.circle, matrix.Value, out parameter, out unuse);
            switch (order)
            {
                case 0: Draw(context, parameter); break;
                // An order of 1 means the transform no longer yields a circle, so the ellipse goes
                // through the ellipse fragment's own translation path instead of GetSafeArc.
                case 1: EllipseElementDrawFragmentWpf2D.DrawEllipse(context, brush, pen, unuse); break;
            }
		}
	}
}
