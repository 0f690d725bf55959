/*
 * Draws a Bezier curve onto a WPF drawing context, stroked by a pen. The public Draw applies the
 * optional matrix to the curve and takes its rough bounds. It then asks the context for a
 * translation near the bounds center. If the context returns one, the draw runs between
 * PushTransform and PopTransform. The private Draw builds the pen and either hands the curve to
 * WPF as one geometry or, when the context reports the size as not safe, draws it as clipped line
 * segments.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class BezierElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        readonly ElementPenFragmentWpf2D pen;
        readonly Matrix2D? matrix;
        readonly Bezier2D bezier;
        public BezierElementDrawFragmentWpf2D
            (ElementPenFragmentWpf2D pen, Matrix2D? matrix, Bezier2D bezier)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.bezier = bezier;
        }
        internal static void DrawFlattenedBezier(ElementDrawFragmentContextWpf2D context,
            Rect2D? clipRect, ElementPenWpf2D pen, Bezier2D bezier, Vector2? addedOrigin)
        {
            // The curve is flattened into a pseudo polyline of 100 divisions, and each edge is
            // clipped and drawn as its own line.
            foreach (var line in bezier.GetPseudoPolyline(100).Edges)
                LineElementDrawFragmentWpf2D.ClipAndDrawLine(context, clipRect, pen, line, addedOrigin, true);
        }
        void Draw(ElementDrawFragmentContextWpf2D context, Bezier2D edit,
            Vector2 drawingLoss, Vector2? addedOrigin)
        {
            // The solid-pen restriction is cleared, so the pen keeps its dashes.
            var restriction = context.GetDrawRestriction(drawingLoss) & (~DrawRestrictionWpf2D.SolidPen);
            var elementPen = context.CreatePen(this.pen, restriction);
            if (elementPen == null)
                return;
            var drawingContext = context.DrawingContext;
            // When the bounds size is not safe, the curve goes out as clipped lines bounded by
            // this pen's viewport clip rect. The return keeps it from also being drawn as a
            // geometry.
            if (!context.IsSafeSize(drawingLoss))
            {
                DrawFlattenedBezier(context, context.GetViewportClipRect(this.pen), elementPen, edit, addedOrigin);
                return;
            }
            // The fallback above passes addedOrigin on by itself, so the origin is shifted here
            // only on the geometry path.
            if (addedOrigin.HasValue)
                edit.Origin += addedOrigin.Value;
            var geometry = edit.GetWindowsGeometry();
            // The fill argument is null, so the curve is only stroked.
            elementPen.Draw(context, pen => drawingContext.DrawGeometry(null, pen, geometry));
        }
		public override void Draw(ElementDrawFragmentContextWpf2D context)
		{
            var edit = this.bezier;
            var matrix = this.matrix;
            Vector2 loss;
            Matrix2D? addedTransform;
            // The matrix is applied before RoughBounds is read, so the bounds and the chosen
            // translation match the transformed curve.
            if (matrix.HasValue)
                edit.Transform(matrix.Value);
            var rect = edit.RoughBounds;
            var center = rect.Center;
            var size = rect.Size;
            // The bounds size becomes the drawing loss that the restriction and safe-size checks
            // use. The loss returned here becomes the added origin.
            addedTransform = context.GetSuitableTranslation(center, out loss);
            if (addedTransform.HasValue)
            {
                context.PushTransform(addedTransform.Value);
                try
                {
                    Draw(context, edit, size, loss);
                }
                finally { context.PopTransform(); }
            }
            else { Draw(context, edit, size, null); }
		}
	}
}
