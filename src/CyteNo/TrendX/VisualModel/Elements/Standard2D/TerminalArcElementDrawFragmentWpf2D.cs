/*
 * Draws an elliptical arc, in up to two trimmed pieces, with a terminal shape at each end into a
 * WPF drawing context. Draw may push a translation suited to the ellipse center and then calls
 * DrawCore with the matching offset, popping the transform afterwards. DrawCore decides which
 * terminals to draw, builds a pen, and collects both arc pieces into one shared DrawingGroup
 * through DrawArc. It builds the terminal drawings, which also gather a clip geometry for that
 * group, then draws the arcs first and the terminals on top.
 */
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 端点図形付き円弧要素の描画情報の、WPF の描画向けの実装です。
    /// </summary>
    public sealed class TerminalArcElementDrawFragmentWpf2D : TerminalElementDrawFragmentWpf2D
    {
        /// <summary>
        /// Pen description; DrawCore turns it into a concrete pen for each draw.
        /// </summary>
        private readonly ElementPenFragmentWpf2D pen;
        private readonly Ellipse2D ellipse;
        /// <summary>
        /// Angle range of the first arc piece; null means that piece is not drawn.
        /// </summary>
        private readonly AngleRange? arc0Trim;
        private readonly AngleRange? arc1Trim;
        private readonly TerminalType term0Type;
        private readonly TerminalType term1Type;
        private readonly Vector2 term0Point;
        private readonly Vector2 term1Point;
        private readonly double term0Size;
        private readonly double term1Size;
        private readonly double term0Angle;
        private readonly double term1Angle;

        /// <summary>
        /// <see cref="TerminalArcElementDrawFragmentWpf2D"/> のインスタンスを初期化します。
        /// </summary>
        /// <param name="pen">描画に使う線描画情報です。</param>
        /// <param name="ellipse">描画する図形です。</param>
        /// <param name="arc0Trim">0番目の円弧の端点除去に関する情報です。</param>
        /// <param name="arc1Trim">1番目の円弧の端点除去に関する情報です。</param>
        /// <param name="term0Type">0番目の端点の種類です。</param>
        /// <param name="term0Point">0番目の端点の位置です。</param>
        /// <param name="term0Size">0番目の端点の長さの単位値です。</param>
        /// <param name="term0Angle">0番目の端点の角度です。</param>
        /// <param name="term1Type">1番目の端点の種類です。</param>
        /// <param name="term1Point">1番目の端点の位置です。</param>
        /// <param name="term1Size">1番目の端点の長さの単位値です。</param>
        /// <param name="term1Angle">1番目の端点の角度です。</param>
        public TerminalArcElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, Ellipse2D ellipse, AngleRange? arc0Trim, AngleRange? arc1Trim, TerminalType term0Type, Vector2 term0Point, double term0Size, double term0Angle, TerminalType term1Type, Vector2 term1Point, double term1Size, double term1Angle)
        {
            this.pen = pen;
            this.ellipse = ellipse;
            this.arc0Trim = arc0Trim;
            this.arc1Trim = arc1Trim;
            this.term0Type = term0Type;
            this.term1Type = term1Type;
            this.term0Point = term0Point;
            this.term1Point = term1Point;
            this.term0Size = term0Size;
            this.term1Size = term1Size;
            this.term0Angle = term0Angle;
            this.term1Angle = term1Angle;
        }

        /// <summary>
        /// Adds one trimmed arc to the shared group, creating the group on first use so both pieces
        /// land in the same DrawingGroup. It does nothing, and leaves the group untouched, when the
        /// trim is null.
        /// </summary>
        private static void DrawArc(ElementDrawFragmentContextWpf2D context, ElementPenWpf2D pen, Ellipse2D ellipse, AngleRange? arc0Trim, ref DrawingGroup drawingGroup)
        {
            if (arc0Trim == null)
            {
                return;
            }

            if (drawingGroup == null)
            {
                drawingGroup = new DrawingGroup();
            }

            // Append opens a context that adds to the group's children; disposing it commits the
            // drawn geometry.
            using (var d = drawingGroup.Append())
            {
                var arc = new EllipticalArc2D(ellipse, arc0Trim.Value);
                var geometry = arc.GetWindowsGeometry();
                // The pen's Draw callback supplies the concrete WPF pen; no fill brush is used, so
                // only the outline is stroked.
                pen.Draw(context, p => d.DrawGeometry(null, p, geometry));
            }
        }

        private void DrawCore(ElementDrawFragmentContextWpf2D context, Vector2? posOffset)
        {
            // Decided from the untranslated terminal positions, before any offset is applied.
            var drawsTerm0 = DrawsTerminal(context, this.pen, this.term0Type, this.term0Point, this.term0Size);
            var drawsTerm1 = DrawsTerminal(context, this.pen, this.term1Type, this.term1Point, this.term1Size);
            var ellipse = this.ellipse;
            var posA = this.term0Point;
            var posB = this.term1Point;
            // When Draw pushed a translation, the ellipse and both terminal points are shifted by
            // the offset so they line up with that transform. For example, adding an offset of (5,
            // -3) to a terminal at (100, 50) gives (105, 47).
            if (posOffset.HasValue)
            {
                ellipse.Center = ellipse.Center + posOffset.Value;
                posA += posOffset.Value;
                posB += posOffset.Value;
            }

            // The restriction depends on the ellipse's rough bounds size, so the same pen may come
            // out differently for large and small arcs.
            var restriction0 = context.GetDrawRestriction(ellipse.RoughBounds.Size);
            var pen0 = context.CreatePen(this.pen, restriction0);
            // When no pen can be made for this restriction, nothing at all is drawn, terminals
            // included.
            if (pen0 == null)
            {
                return;
            }

            DrawingGroup drawingGroup = null;
            DrawArc(context, pen0, ellipse, arc0Trim, ref drawingGroup);
            DrawArc(context, pen0, ellipse, arc1Trim, ref drawingGroup);
            GeometryGroup clipGeometry = null;
            // Both terminal calls share clipGeometry by ref, so each can add its own clip shape to
            // the same group.
            var drawing0 = drawsTerm0 ? DrawTerminal(context, pen0, this.term0Type, posA, this.term0Size, this.term0Angle, ref clipGeometry) : null;
            var drawing1 = drawsTerm1 ? DrawTerminal(context, pen0, this.term1Type, posB, this.term1Size, this.term1Angle, ref clipGeometry) : null;
            // Runs only after both terminals are built, because they supply the clip geometry that
            // is applied to the arc group.
            SetClipGeometry(clipGeometry, drawingGroup);
            var drawContext = context.DrawingContext;
            // The arcs go first and the terminals after, so the terminals are painted over the arc
            // ends.
            drawContext.DrawDrawing(drawingGroup);
            if (drawing0 != null)
            {
                drawContext.DrawDrawing(drawing0);
            }
            if (drawing1 != null)
            {
                drawContext.DrawDrawing(drawing1);
            }
        }
        /// <summary>
        /// <see cref="ElementDrawFragmentWpf2D"/> で提供される抽象メソッドの実装です。
        /// </summary>
        /// <param name="context">描画の情報です。</param>
        public override void Draw(ElementDrawFragmentContextWpf2D context)
        {
            var center = this.ellipse.Center;
            Vector2 centerOffset;
            // Uses the ellipse center to ask the context for a translation; when one is given,
            // centerOffset holds the matching shift for DrawCore.
            var matrix = context.GetSuitableTranslation(center, out centerOffset);
            if (matrix.HasValue)
            {
                context.PushTransform(matrix.Value);
                // The finally block pops the pushed transform even if drawing throws, so the
                // context's transform stack stays balanced.
                try
                {
                    this.DrawCore(context, centerOffset);
                }
                finally
                {
                    context.PopTransform();
                }
                return;
            }
            else
            {
                this.DrawCore(context, null);
                return;
            }
        }
    }
}
