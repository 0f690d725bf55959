/*
 * Draws a polyline with an optional terminal mark at one point, using a pen built from the stored
 * pen fragment on each draw. Draw gets a safe form of the polyline from the context and may push a
 * transform chosen from its bounds centre. DrawCore then moves the polyline and the terminal point
 * by the matching translation and strokes the body into a DrawingGroup. It builds the terminal
 * drawing and applies any clip that step produced to the body, then emits the body and the
 * terminal in that order.
 */
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 端子付きポリラインの描画オブジェクトです。
    /// </summary>
    public sealed class TerminalPolylineElementDrawFragmentWpf2D : TerminalElementDrawFragmentWpf2D
    {
        /// <summary>
        /// Holds only pen settings; the concrete pen is created from it through context.CreatePen
        /// on every draw.
        /// </summary>
        private readonly ElementPenFragmentWpf2D penFragment;
        private readonly Polyline2D polyline;
        private readonly TerminalType terminalType;
        private readonly Vector2 terminalPoint;
        private readonly double terminalSize, terminalAngle;

        /// <summary>
        /// 指定した値で<see
        /// cref="TerminalPolylineElementDrawFragmentWpf2D"/>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="pen">ペン。</param>
        /// <param name="polyline">ポリライン。</param>
        /// <param name="termType">端子の形状を示す値。</param>
        /// <param name="termPoint">端子座標。</param>
        /// <param name="termSize">端子の大きさ。</param>
        /// <param name="termAngle">端子角度。</param>
        public TerminalPolylineElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen,
            Polyline2D polyline, TerminalType termType, Vector2 termPoint, double termSize,
            double termAngle)
        {
            penFragment = pen;
            this.polyline = polyline.Clone();
            terminalType = termType;
            this.terminalPoint = termPoint;
            terminalSize = termSize;
            terminalAngle = termAngle;
        }

        /// <summary>
        /// Appends the stroked body to group and creates the group when the caller passes null. If
        /// the safe polyline has no edge list, the whole point list is stroked in one DrawPolyline
        /// call; otherwise each edge is stroked as its own line.
        /// </summary>
        private static void DrawBody(ElementDrawFragmentContextWpf2D context, ElementPenWpf2D pen,
            ElementDrawFragmentContext2D.SafePolyline safePolyline, ref DrawingGroup group)
        {
            if (null == group) group = new DrawingGroup();
            using (DrawingContext dc = group.Append())
            {
                if (safePolyline.Edges == null)
                {
                    pen.DrawPolyline(context, safePolyline.Polyline.Points, false, true, dc);
                    return;
                }
                foreach (var line in safePolyline.Edges)
                    pen.DrawLine(context, line, true, dc);
            }
        }

        private void DrawCore(ElementDrawFragmentContextWpf2D context,
            ElementDrawFragmentContext2D.SafePolyline safePolyline, Vector2 size,
            Vector2? translation)
        {
            // Whether a terminal is drawn is decided from the untranslated terminal point, before
            // the translation below is applied.
            bool drawsTerminal = DrawsTerminal(context, penFragment, terminalType, this.terminalPoint, terminalSize);
            Vector2 point = this.terminalPoint;
            // When Draw pushed a transform, the body and the terminal point are moved by the same
            // translation so both stay in one frame; safePolyline is changed in place.
            if (translation.HasValue)
            {
                var value = translation.Value;
                safePolyline.Translate(value);
                point += value;
            }
            // The SolidPen flag is removed from the size-based restriction before the pen is made.
            ElementPenWpf2D pen = context.CreatePen(penFragment,
                context.GetDrawRestriction(size) & ~DrawRestrictionWpf2D.SolidPen);
            // A null pen stops the whole draw, so the terminal is skipped as well.
            if (null == pen) return;
            DrawingGroup group = null;
            DrawBody(context, pen, safePolyline, ref group);
            GeometryGroup clip = null;
            // DrawTerminal may fill clip, which starts as null; when no terminal is drawn, clip
            // stays null.
            Drawing terminal = drawsTerminal ?
                DrawTerminal(context, pen, terminalType, point, terminalSize, terminalAngle, ref clip) :
                null;
            // The clip from the terminal step is applied to the body group only, so this must run
            // after DrawTerminal and before the group is emitted.
            SetClipGeometry(clip, group);
            DrawingContext dc = context.DrawingContext;
            // The body is emitted first and the terminal second, so the terminal is painted over
            // the body.
            dc.DrawDrawing(group);
            if (null != terminal) dc.DrawDrawing(terminal);
        }

        /// <summary>
        /// 指定したレンダリング コンテキストに対して描画を実行します。
        /// </summary>
        /// <param name="context">描画先のコンテンツ。</param>
        public override void Draw(ElementDrawFragmentContextWpf2D context)
        {
            Polyline2D polyline = this.polyline;
            ElementDrawFragmentContext2D.SafePolyline safepl =
                context.GetSafePolyline(polyline, penFragment);
            // A null safe polyline means there is nothing to draw.
            if (null == safepl) return;
            Rect2D bounds = safepl.Bounds;
            Vector2 size = bounds.Size, translation;
            // The bounds centre decides whether a transform is needed, and the bounds size drives
            // the pen's draw restriction in DrawCore.
            Matrix2D? matrix = context.GetSuitableTranslation(
            bounds.Center, out translation);
            if (null == matrix)
            {
                DrawCore(context, safepl, size, null);
            }
            else
            {
                // PopTransform in finally keeps the context's transform stack balanced even if
                // DrawCore throws.
                context.PushTransform(matrix.Value);
                try
                {
                    DrawCore(context, safepl, size, translation);
                }
                finally
                {
                    context.PopTransform();
                }
            }
        }
    }
}
