/*
 * Draws a geometry with an element brush and an optional pen through a caller-supplied callback.
 * When there is a background pen, the code draws twice so the foreground stroke lands on top of
 * it.
 */
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    public sealed class ElementBrushAndPenWpf2D
    {
        ElementBrushWpf2D _brush;
        ElementPenWpf2D _pen;

        internal ElementBrushAndPenWpf2D(ElementBrushWpf2D brush, ElementPenWpf2D pen)
        {
            Brush = brush;
            Pen = pen;
        }

        public ElementBrushWpf2D Brush { get { return _brush; } private set { _brush = value; } }
        public ElementPenWpf2D Pen { get { return _pen; } private set { _pen = value; } }

        public void Draw(ElementDrawFragmentContextWpf2D context, DrawGeometry drawGeometry)
        {
            // With no pen, only the brush is drawn; if the brush is also null, nothing is drawn.
            if (Pen == null)
            {
                DrawInternal(context, drawGeometry, Brush, null);
            }
            else
            {
                var backgroundPen = Pen.GetBackgroundPen(context);
                var foregroundPen = Pen.GetForegroundPen(context);

                // With no background pen, a single pass draws the fill with the foreground pen.
                if (backgroundPen == null)
                {
                    DrawInternal(context, drawGeometry, Brush, foregroundPen);
                }
                else
                {
                    // The fill goes down first with the background pen; the foreground pen is then
                    // drawn alone on top, so swapping these calls would hide it.
                    DrawInternal(context, drawGeometry, Brush, backgroundPen);
                    DrawInternal(context, drawGeometry, null, foregroundPen);
                }
            }
        }

        /// <summary>
        /// Either argument may be null, meaning no fill or no stroke.
        /// </summary>
        public delegate void DrawGeometry(Brush brush, Pen pen);

        static void DrawInternal(ElementDrawFragmentContextWpf2D context, DrawGeometry drawGeometry, ElementBrushWpf2D brush, Pen pen)
        {
            if (brush == null)
            {
                if (pen != null)
                {
                    drawGeometry.Invoke(null, pen);
                }
            }
            else
            {
                // GetBrushes receives the pen and chooses which callback runs: the first draws the
                // brush without a stroke, the second draws it with the pen.
                brush.GetBrushes(context, pen,
                    curBrush =>
                    {
                        drawGeometry.Invoke(curBrush, null);
                    },
                    curBrush =>
                    {
                        drawGeometry.Invoke(curBrush, pen);
                    });
            }
        }
    }
}
