/*
 * Draws an ellipse, filled by a brush and stroked by a pen. The public Draw applies the optional
 * matrix and calls DrawEllipse, which the circle fragment also calls when its transform yields an
 * ellipse. DrawEllipse picks a translation from the ellipse center and pushes it around the
 * private Draw. The private Draw either hands the ellipse to WPF as one geometry or, when the size
 * is not safe, strokes a full elliptical arc as segments clipped to the viewport.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class EllipseElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        readonly ElementBrushFragmentWpf2D brush;
        readonly ElementPenFragmentWpf2D pen;
        readonly Matrix2D? matrix;
        readonly Ellipse2D ellipse;
        public EllipseElementDrawFragmentWpf2D
            (ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen,
            Matrix2D? matrix, Ellipse2D ellipse)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.ellipse = ellipse;
        }
        private static void Draw(ElementDrawFragmentContextWpf2D context,
            ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen,
            Ellipse2D edit, Vector2? addedOrigin)
        {
            // Doubling Radius gives the size that the restriction and safe-size checks take, the
            // same role the bounds size plays in the circle and Bezier fragments.
            var loss = edit.Radius * 2.0;
            var origin = edit.Center;
            var restriction = context.GetDrawRestriction(loss) & (~DrawRestrictionWpf2D.SolidPen);
            var brushAndPen = context.CreateBrushAndPen(brush, pen, origin, restriction, addedOrigin);
            if (brushAndPen == null)
                return;
            var drawingContext = context.DrawingContext;
            // For an unsafe size the fill is dropped and only the pen draws a full turn from 0 to
            // 2π. Without a pen nothing is drawn.
            if (!context.IsSafeSize(loss))
            {
                if (brushAndPen.Pen != null)
                    EllipticalArcElementDrawFragmentWpf2D.DrawArcSegments(
                        context, context.GetViewportClipRect(pen), context.PseudoDifference,
                        brushAndPen.Pen, new EllipticalArc2D(edit, 0.0, AngleType.Pi * 2.0), addedOrigin);
                return;
            }
            // The fallback above takes addedOrigin as its own argument, so the center is shifted
            // only on the geometry path.
            if (addedOrigin.HasValue)
                edit.Center += addedOrigin.Value;
            var geometry = edit.GetWindowsGeometry();
            brushAndPen.Draw(context, (fillBrush, strokePen) => drawingContext.DrawGeometry(fillBrush, strokePen, geometry));
        }
        internal static void DrawEllipse(ElementDrawFragmentContextWpf2D context,
            ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen,
            Ellipse2D edit)
        {
            Vector2 loss;
            var center = edit.Center;
            // Only the center is passed here, and the size is worked out later from the radius
            // inside Draw.
            var addedTransform = context.GetSuitableTranslation(center, out loss);
            if (addedTransform.HasValue)
            {
                context.PushTransform(addedTransform.Value);
                try
                {
                    Draw(context, brush, pen, edit, loss);
                }
                finally { context.PopTransform(); }
            }
            else
            {
                Draw(context, brush, pen, edit, null);
            }
        }
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
            var ellipse = this.ellipse;
            var matrix = this.matrix;
            // The matrix is applied first, so DrawEllipse picks its translation around the
            // transformed center.
            if (matrix.HasValue)
                ellipse.Transform(matrix.Value);
            DrawEllipse(context, brush, pen, ellipse);
		}
    }
}
