/*
 * Draws up to two line segments with a terminal shape at each end into a WPF drawing context. Draw
 * first passes each segment through the context's GetSafeLine, unites their bounds, and returns
 * early when the result is empty. It may then push a translation suited to the bounds center
 * around DrawCore. DrawCore shifts the segments and terminal points by the matching offset and
 * builds a pen whose restriction never includes the solid-pen flag. It collects the segments into
 * one DrawingGroup, clips that group with the geometry gathered from the terminal drawings, and
 * draws the terminals on top.
 */
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 端点図形付き線要素の描画情報の、WPF の描画向けの実装です。
    /// </summary>
    public sealed class TerminalLineElementDrawFragmentWpf2D : TerminalElementDrawFragmentWpf2D
    {
        private readonly ElementPenFragmentWpf2D pen;
        /// <summary>
        /// First segment; null means it is not drawn and adds nothing to the bounds.
        /// </summary>
        private readonly Line2D? line0;
        private readonly Line2D? line1;
        private readonly TerminalType term0Type;
        private readonly TerminalType term1Type;
        private readonly Vector2 term0Point;
        private readonly Vector2 term1Point;
        private readonly double term0Size;
        private readonly double term1Size;
        private readonly double term0Angle;
        private readonly double term1Angle;

        /// <summary>
        /// <see cref="TerminalLineElementDrawFragmentWpf2D"/> のインスタンスを初期化します。
        /// </summary>
        /// <param name="pen">描画に使う線描画情報です。</param>
        /// <param name="line0">0番目の線分です。</param>
        /// <param name="line1">1番目の線分です。</param>
        /// <param name="term0Type">0番目の端点の種類です。</param>
        /// <param name="term0Point">0番目の端点の位置です。</param>
        /// <param name="term0Size">0番目の端点の長さの単位値です。</param>
        /// <param name="term0Angle">0番目の端点の角度です。</param>
        /// <param name="term1Type">1番目の端点の種類です。</param>
        /// <param name="term1Point">1番目の端点の位置です。</param>
        /// <param name="term1Size">1番目の端点の長さの単位値です。</param>
        /// <param name="term1Angle">1番目の端点の角度です。</param>
        public TerminalLineElementDrawFragmentWpf2D(ElementPenFragmentWpf2D pen, Line2D? line0, Line2D? line1, TerminalType term0Type, Vector2 term0Point, double term0Size, double term0Angle, TerminalType term1Type, Vector2 term1Point, double term1Size, double term1Angle)
        {
            this.pen = pen;
            this.line0 = line0;
            this.line1 = line1;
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
        /// 線を描画します。
        /// </summary>
        /// <param name="context">描画の情報です。</param>
        /// <param name="pen">描画に使う線描画情報です。</param>
        /// <param name="line">描画する線です。</param>
        /// <param name="drawingGroup0">出力先の描画グループに対する参照です。<see langword="null"/> の場合、新しく作成されます。</param>
        private static void DrawLine(ElementDrawFragmentContextWpf2D context, ElementPenWpf2D pen, Line2D? line, ref DrawingGroup drawingGroup0)
        {
            if (line == null)
            {
                return;
            }

            if (drawingGroup0 == null)
            {
                drawingGroup0 = new DrawingGroup();
            }
            using (var d = drawingGroup0.Append())
            {
                pen.DrawLine(context, line.Value, true, d);
            }
        }

        /// <summary>
        /// line0 and line1 here are the safe lines computed by Draw, not the stored fields, and
        /// bounds0 is the size of their united bounds.
        /// </summary>
        private void DrawCore(ElementDrawFragmentContextWpf2D context, Line2D? line0, Line2D? line1, Vector2 bounds0, Vector2? posOffset)
        {
            var drawsTerm0 = DrawsTerminal(context, this.pen, this.term0Type, this.term0Point, this.term0Size);
            var drawsTerm1 = DrawsTerminal(context, this.pen, this.term1Type, this.term1Point, this.term1Size);
            // GetValueOrDefault gives a plain value that can be offset; whether a segment was
            // present is checked again at the DrawLine calls.
            var line0_0 = line0.GetValueOrDefault();
            var line1_1 = line1.GetValueOrDefault();
            var posA = this.term0Point;
            var posB = this.term1Point;
            // Only the segment origins need shifting, plus both terminal points, to match the
            // pushed translation.
            if (posOffset.HasValue)
            {
                line0_0.Origin = line0_0.Origin + posOffset.Value;
                line1_1.Origin = line1_1.Origin + posOffset.Value;
                posA += posOffset.Value;
                posB += posOffset.Value;
            }

            // The restriction is chosen from the united bounds size of the segments.
            var restriction0 = context.GetDrawRestriction(bounds0);
            // The solid-pen restriction is always cleared for lines, whatever the bounds size would
            // choose.
            restriction0 &= ~DrawRestrictionWpf2D.SolidPen;
            var pen0 = context.CreatePen(this.pen, restriction0);
            // With no pen, neither segments nor terminals are drawn.
            if (pen0 == null)
            {
                return;
            }

            var drawingGroup0 = (DrawingGroup)null;
            // A missing segment is passed as null again, so its defaulted and offset value is
            // never drawn.
            DrawLine(context, pen0, line0.HasValue ? line0_0 : (Line2D?)null, ref drawingGroup0);
            DrawLine(context, pen0, line1.HasValue ? line1_1 : (Line2D?)null, ref drawingGroup0);
            GeometryGroup clipGeometry0 = null;
            // The terminals add their clip shapes to clipGeometry0 through the shared reference.
            var drawing0 = drawsTerm0 ? DrawTerminal(context, pen0, this.term0Type, posA, this.term0Size, term0Angle, ref clipGeometry0) : null;
            var drawing1 = drawsTerm1 ? DrawTerminal(context, pen0, this.term1Type, posB, this.term1Size, term1Angle, ref clipGeometry0) : null;
            // Must follow both DrawTerminal calls, since they build the clip geometry applied to
            // the line group.
            SetClipGeometry(clipGeometry0, drawingGroup0);
            var drawContext = context.DrawingContext;
            // The segments are drawn first and the terminal drawings after, so the terminals lie
            // on top.
            drawContext.DrawDrawing(drawingGroup0);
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
            // Each present segment is replaced by the context's safe line for this pen before any
            // bounds or drawing work.
            var line0_0 = this.line0.HasValue ? context.GetSafeLine(this.line0.Value, this.pen) : (Line2D?)null;
            var line1_1 = this.line1.HasValue ? context.GetSafeLine(this.line1.Value, this.pen) : (Line2D?)null;
            // Starts empty and grows with each present safe segment, so it ends up covering both
            // segments.
            var bounds0 = Rect2D.Empty;
            if (line0_0.HasValue)
            {
                var l0 = line0_0.Value;
                bounds0.Unite(l0.Bounds);
            }
            if (line1_1.HasValue)
            {
                var l1 = line1_1.Value;
                bounds0.Unite(l1.Bounds);
            }
            // Nothing is drawn when no segment is present or the united bounds stay empty, even if
            // terminals are set.
            if (bounds0.IsEmpty)
            {
                return;
            }

            // The bounds center is used to pick the translation, and the bounds size is passed on
            // to choose the draw restriction.
            var center = bounds0.Center;
            var size0 = bounds0.Size;
            Vector2 offset;
            var matrix = context.GetSuitableTranslation(center, out offset);
            if (matrix.HasValue)
            {
                context.PushTransform(matrix.Value);
                // The finally block keeps Push and PopTransform paired if DrawCore throws.
                try
                {
                    this.DrawCore(context, line0_0, line1_1, size0, offset);
                }
                finally
                {
                    context.PopTransform();
                }
                return;
            }
            this.DrawCore(context, line0_0, line1_1, size0, null);
        }
    }
}
