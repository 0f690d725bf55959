/*
 * Draws a circle element with GDI+, filling it with a brush and stroking it with a pen, either of
 * which may be absent. The public Draw first lets an optional local-to-global matrix reshape the
 * circle. If the result stays a circle, it goes through the context's safe arc, then an optional
 * translation transform that is pushed and popped around the drawing, and then brush-then-pen
 * drawing. If the result becomes an ellipse, it is handed to the ellipse fragment. A safe arc that
 * carries trims is stroked as polylines and never filled.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using Base2D;
    using Devices.Gdi2D;
    using Graphics.Gdi;
    using Math;
    using Math.Geometry;
    using Math.Geometry2D;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;

    /// <summary>
    /// 円の要素の描画の断片を表すクラス
    /// </summary>
    public sealed class CircleElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="brush">要素の描画のためのブラシの抽象</param>
        /// <param name="pen">要素の描画のためのペンの抽象</param>
        /// <param name="matrix">部位のローカル座標系から要素のグローバル座標系への変換のための行列</param>
        /// <param name="circle">要素の描画のための図形</param>
        public CircleElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Matrix2D? matrix, Circle2D circle)
        {
            this.FBrush = brush;
            this.FPen = pen;
            this.FMatrix = matrix;

            this.FCircle = circle;
        }

        /// <summary>
        /// 資源の保持を試みる
        /// </summary>
        /// <returns>資源の保持が継続されれば真</returns>
        public override bool KeepResources()
        {
            // Only the brush fragment is asked to keep its resources and the pen is not consulted;
            // with no brush the result stays true.
            var result = true;

            if (this.FBrush != null)
            {
                result &= this.FBrush.KeepResources();
            }

            return result;
        }

        /// <summary>
        /// 資源の保持を止める
        /// </summary>
        public override void UnkeepResources()
        {
            // Mirrors KeepResources by releasing only the brush fragment's resources.
            if (this.FBrush != null)
            {
                this.FBrush.UnkeepResources();
            }
        }

        /// <summary>
        /// ブラシで円を塗る
        /// </summary>
        /// <param name="context">描画の文脈</param>
        /// <param name="brush">ブラシ</param>
        /// <param name="safeArc">描画のための安全な円弧</param>
        /// <param name="rectangle">円の外接矩形</param>
        private static void Draw(ElementDrawFragmentContextGdi2D context, ElementBrushGdi2D brush, ElementDrawFragmentContext2D.SafeArc safeArc, RectangleF? rectangle)
        {
            var graphics = context.Graphics;

            // A trimmed safe arc is no longer a closed circle, so it gets no fill at all; only the
            // pen overload draws its pieces.
            if (safeArc.Trims != null)
            {
                return;
            }

            GraphicsPath path = null;

            try
            {
                // The brush receives both a factory for an ellipse path and a direct FillEllipse
                // callback; rectangle always has a value here because the caller computes it
                // whenever Trims is null.
                brush.Draw(context, delegate()
                {
                    path = new GraphicsPath();
                    path.AddEllipse(rectangle.Value);
                    return path;
                }, delegate(Brush brush_) { graphics.FillEllipse(brush_, rectangle.Value); });
            }
            finally
            {
                // The path exists only if the brush invoked the factory, so it is disposed only
                // then, even when drawing throws.
                if (path != null)
                {
                    path.Dispose();
                }
            }
        }

        /// <summary>
        /// ペンで円または円弧を描く
        /// </summary>
        /// <param name="context">描画の文脈</param>
        /// <param name="pen">ペン</param>
        /// <param name="safeArc">描画のための安全な円弧</param>
        /// <param name="rectangle">円の外接矩形</param>
        private static void Draw(ElementDrawFragmentContextGdi2D context, ElementPenGdi2D pen, ElementDrawFragmentContext2D.SafeArc safeArc, RectangleF? rectangle)
        {
            var graphics = context.Graphics;

            if (safeArc.Trims != null)
            {
                // Each trimmed piece is approximated by a polyline whose division count comes from
                // the context's pseudo difference, converted to GDI points and stroked with
                // DrawLines.
                var num = context.PseudoDifference;

                foreach (var arc in safeArc.Arcs)
                {
                    var divisionNumber = arc.GetPseudoDivisionCount(num);
                    var polyline = arc.GetPseudoPolyline(divisionNumber);
                    var points = polyline.Points.Select(delegate(Vector2 point) { return GeometryConverter.ToGdi(point); }).ToArray();

                    pen.Draw(context, delegate(Pen pen_) { graphics.DrawLines(pen_, points); });
                }

                return;
            }

            // Untrimmed arcs are stroked as a whole ellipse inside the bounds rectangle computed
            // by the caller.
            pen.Draw(context, delegate(Pen pen_) { graphics.DrawEllipse(pen_, rectangle.Value); });
        }

        /// <summary>
        /// 安全な円弧を描く
        /// </summary>
        /// <param name="context">描画の文脈</param>
        /// <param name="safeArc">描画のための安全な円弧</param>
        /// <param name="size">描画される範囲の大きさ</param>
        /// <param name="translation">描画のための平行移動</param>
        private void Draw(ElementDrawFragmentContextGdi2D context, ElementDrawFragmentContext2D.SafeArc safeArc, Vector2 size, Vector2? translation)
        {
            // The solid-pen restriction is masked out, so the pen keeps its dashes.
            var brushAndPen = context.CreateBrushAndPen(this.FBrush, this.FPen, safeArc.Arc.Center, (context.GetDrawRestriction(size) & ~DrawRestrictionGdi2D.SolidPen), translation);
            // A null result means there is nothing to draw with, so neither fill nor outline is
            // attempted.
            if (brushAndPen == null)
            {
                return;
            }

            using (brushAndPen)
            {
                if (translation != null)
                {
                    // The arc is moved by the translation that accompanies the transform the
                    // caller pushed, before its bounds are read below.
                    safeArc.Translate(translation.Value);
                }

                RectangleF? rectangle = null;

                // The bounding rectangle is needed only for whole circles; trimmed arcs are drawn
                // from their pieces instead.
                if (safeArc.Trims == null)
                {
                    rectangle = GeometryConverter.ToGdi(safeArc.Bounds);
                }

                // The fill is drawn before the outline so the pen stroke lies on top; each pass is
                // wrapped in its own eraser bracket using that fragment's eraser flag, closed in
                // finally.
                if (brushAndPen.Brush != null)
                {
                    context.BeginEraser(this.FBrush.IsEraser);

                    try
                    {
                        CircleElementDrawFragmentGdi2D.Draw(context, brushAndPen.Brush, safeArc, rectangle);
                    }
                    finally
                    {
                        context.EndEraser();
                    }
                }

                if (brushAndPen.Pen != null)
                {
                    context.BeginEraser(this.FPen.IsEraser);

                    try
                    {
                        CircleElementDrawFragmentGdi2D.Draw(context, brushAndPen.Pen, safeArc, rectangle);
                    }
                    finally
                    {
                        context.EndEraser();
                    }
                }
            }
        }

        /// <summary>
        /// 円を描く
        /// </summary>
        /// <param name="context">描画の文脈</param>
        /// <param name="circle">描かれる円</param>
        private void Draw(ElementDrawFragmentContextGdi2D context, Circle2D circle)
        {
            // The pen is passed with the circle when building the safe arc; a null safe arc means
            // nothing is drawn.
            var safeArc = context.GetSafeArc(circle, this.FPen);

            if (safeArc == null)
            {
                return;
            }

            var bounds = safeArc.Bounds;
            var center = bounds.Center;
            var size = bounds.Size;

            Vector2 translation;
            // With a null transform the arc is drawn in place; otherwise the transform is pushed
            // around the draw and popped in finally, so the context's transform stack stays
            // balanced even if drawing throws.
            var transform = context.GetSuitableTranslation(center, out translation);

            if (transform == null)
            {
                this.Draw(context, safeArc, size, default(Vector2?));
                return;
            }

            context.PushTransform(transform.Value);

            try
            {
                this.Draw(context, safeArc, size, new Vector2?(translation));
            }
            finally
            {
                context.PopTransform();
            }
        }

        /// <summary>
        /// 描く
        /// </summary>
        /// <param name="context">描画の文脈</param>
        public override void Draw(ElementDrawFragmentContextGdi2D context)
        {
            var circle = this.FCircle;
            var ellipse = default(Ellipse2D);
            var kind = 0;

            // Without a matrix kind stays 0 and the stored circle is drawn unchanged.
            if (this.FMatrix != null)
            {
                kind = Circle2D.TransformSuitably(this.FCircle, this.FMatrix.Value, out circle, out ellipse);
            }

            // Kind 0 means the transform left a circle, and kind 1 means an ellipse drawn by the
            // ellipse fragment with the same brush and pen; any other kind draws nothing.
            switch (kind)
            {
                case 0:
                    this.Draw(context, circle);
                    return;
                case 1:
                    EllipseElementDrawFragmentGdi2D.DrawWithTransform(context, this.FBrush, this.FPen, ellipse);
                    return;
            }
        }

        /// <summary>
        /// 要素の描画のためのブラシの抽象
        /// </summary>
        private readonly ElementBrushFragmentGdi2D FBrush;

        /// <summary>
        /// 要素の描画のためのペンの抽象
        /// </summary>
        private readonly ElementPenFragmentGdi2D FPen;

        /// <summary>
        /// 部位のローカル座標系から要素のグローバル座標系への変換のための行列
        /// </summary>
        private readonly Matrix2D? FMatrix;

        /// <summary>
        /// 要素の描画のための図形
        /// </summary>
        private readonly Circle2D FCircle;
    }
}
