/*
 * Draws a single straight line segment with a pen through Direct2D. Draw copies the stored line,
 * applies the optional matrix to that copy and passes it to DrawLineFragment. DrawLineFragment
 * asks the context for a safe version of the line, creates a pen sized for this draw and draws the
 * line snapped. The static helpers take the context and pen as arguments and hold no state of
 * their own.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

    public sealed class LineElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        private readonly ElementPenFragmentDirect2D1 pen;
        private readonly Matrix2D? matrix;
        private readonly Line2D line;

        public LineElementDrawFragmentDirect2D1(
            ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix,
            Line2D line)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.line = line;
        }

        /// <summary>
        /// Passes true as the last DrawLine argument, the snapped variant; DrawLinePlain differs
        /// only in passing false.
        /// </summary>
        internal static void DrawLineSnapped(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenDirect2D1 sizedPen,
            Line2D restrictedLine)
        {
            var start = default(Point2F);
            var end = default(Point2F);
            global::Direct2DGeometryExtensions.GetStartAndEnd(restrictedLine, out start, out end);
            sizedPen.DrawLine(context, start, end, true);
        }

        internal static void DrawLinePlain(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenDirect2D1 sizedPen,
            Line2D restrictedLine)
        {
            var start = default(Point2F);
            var end = default(Point2F);
            global::Direct2DGeometryExtensions.GetStartAndEnd(restrictedLine, out start, out end);
            sizedPen.DrawLine(context, start, end, false);
        }

        internal static void DrawLineFragment(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            Line2D line)
        {
            // A null result from GetSafeLine means nothing is drawn; otherwise the returned line
            // replaces the input for the rest of the method.
            var safeLine = context.GetSafeLine(line, pen);
            if (safeLine == null)
            {
                return;
            }
            line = safeLine.Value;
            // The pen is sized using the pen fragment's draw restriction and is disposed when the
            // using block ends; a null pen skips drawing.
            using (var sizedPen = context.CreatePen(pen, context.GetDrawRestriction(pen)))
            {
                if (sizedPen == null)
                {
                    return;
                }
                LineElementDrawFragmentDirect2D1.DrawLineSnapped(
                    context,
                    sizedPen,
                    line);
            }
        }

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            // Line2D and Matrix2D are used through Nullable, so they are value types and
            // transforming this local copy leaves the stored line unchanged for later draws.
            var line = this.line;
            if (this.matrix != null)
            {
                var matrix = this.matrix;
                line.Transform(matrix.Value);
            }
            LineElementDrawFragmentDirect2D1.DrawLineFragment(
                context,
                this.pen,
                line);
        }
    }
}
