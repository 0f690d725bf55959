/*
 * Draws a filled polygon with an outline through Direct2D, keeping a brush, a pen, an optional
 * matrix and a polygon. Draw applies the matrix to a copy of the polygon and asks the context for
 * a safe form of it. If the context returns edges, the pen alone strokes them as separate
 * segments. Otherwise the brush and pen are built for this draw, a closed path geometry is filled
 * and outlined, and a translation for the bounds centre is applied with a pushed transform that
 * cancels it and is popped in a finally block. KeepResources forwards only to the brush.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System;
    using System.Linq;
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using CyteNo.TrendX.Graphics.Direct2D1;
    using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

    /// <summary>
    /// ポリゴン要素描画成分
    /// Direct2D1用
    /// </summary>
    public sealed class PolygonElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        // 成分
        private readonly ElementBrushFragmentDirect2D1 brush;
        private readonly ElementPenFragmentDirect2D1 pen;
        /// <summary>
        /// Optional transform; null means the polygon is drawn in its stored coordinates.
        /// </summary>
        private readonly Matrix2D? matrix;
        private readonly Polygon2D polygon;

        // 座標変換のキャッシュ
        private static Func<Vector2, Point2F> pointsCache;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="brush"></param>
        /// <param name="pen"></param>
        /// <param name="matrix"></param>
        /// <param name="polygon"></param>
        public PolygonElementDrawFragmentDirect2D1(
            ElementBrushFragmentDirect2D1 brush,
            ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix,
            Polygon2D polygon)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            // The stored polygon is never transformed in place, because Draw clones it again
            // before applying the matrix.
            this.polygon = polygon.Clone();
        }

        /// <summary>
        /// リソースを維持する
        /// </summary>
        /// <returns></returns>
        public override bool KeepResources()
        {
            // Starts true so a fragment without a brush reports its resources as kept; with a
            // brush, the result is the brush's own answer. The pen takes no part here or in
            // UnkeepResources.
            var keeped = true;
            if (this.brush != null)
                keeped &= this.brush.KeepResources();
            return keeped;
        }

        /// <summary>
        /// リソースの維持を解除する
        /// </summary>
        public override void UnkeepResources()
        {
            if (this.brush != null) this.brush.UnkeepResources();
        }

        #region Drawing

        /// <summary>
        /// 特定のペンとブラシを使ってポリゴンを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="brushAndPen">ブラシとペン</param>
        /// <param name="polygon">ポリゴン</param>
        private static void Draw(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushAndPenDirect2D1 brushAndPen,
            Polygon2D polygon)
        {
            // When this is true, the brush fills the geometry alone and the pen outline is drawn
            // afterwards as a separate polyline; otherwise the combined brush and pen draw both on
            // the geometry.
            var capsDashStyle = context.CapsDashStyle(brushAndPen.Pen);
            // デバイス依存リソースを作成する
            var points =
                polygon.Points.Select(pointsCache ?? (pointsCache = ToPoint2F));
            // points is a deferred query, so start, main and the later ToArray each enumerate the
            // converted points; for vertices A, B, C the figure begins at A and adds lines to B
            // and C.
            var start = points.FirstOrDefault();
            var main  = points.Skip(1);
            using (var geo = context.D2dFactory.CreatePathGeometry())
            {
                using (var sink = geo.Open())
                {
                    // ジオメトリに図形を作成する
                    sink.BeginFigure(
                        start,
                        FigureBegin.Filled);
                    sink.AddLines(main);
                    // Closed makes Direct2D join the last vertex back to the first, so the points
                    // need not repeat the start.
                    sink.EndFigure(FigureEnd.Closed);
                    // The sink must be closed before the geometry can be drawn.
                    sink.Close();
                }
                // 図形を描画する
                if (capsDashStyle == true)
                    brushAndPen.Brush.Draw(context, geo);
                else
                    brushAndPen.Draw(context, geo);
            }
            if (capsDashStyle == true)
            {
                // Drawn after the fill so the outline lies on top of it.
                brushAndPen.Pen.DrawPolyline(
                    context,
                    points.ToArray(),
                    true,
                    true);
            }
        }

        /// <summary>
        /// 特定のペンとブラシを使ってポリゴンを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="brush">ブラシ</param>
        /// <param name="pen">ペン</param>
        /// <param name="polygon">ポリゴン</param>
        internal static void DrawPolygon(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 brush,
            ElementPenFragmentDirect2D1 pen,
            Polygon2D polygon)
        {
            // A null result means the context found nothing drawable, so nothing is drawn.
            var safePolygon = context.GetSafePolyline(polygon, pen);
            if (safePolygon == null) return;
            // When the context returns edges, only the pen strokes them and the brush fill is
            // skipped.
            if (safePolygon.Edges != null)
            {
                DrawEdges(context, pen, safePolygon);
                return;
            }
            Draw(context, brush, pen, safePolygon);
        }

        /// <summary>
        /// 特定のペンを使ってポリゴンの辺を描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="pen">ペン</param>
        /// <param name="safePolygon">安全に操作できるポリゴン</param>
        private static void DrawEdges(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            Base2D.ElementDrawFragmentContext2D.SafePolyline safePolygon)
        {
            // ペンがなければ
            if (pen == null) return;
            PolylineElementDrawFragmentDirect2D1.DrawLines(context, pen, safePolygon.Edges);
        }

        /// <summary>
        /// 特定のペンとブラシを使ってポリゴンを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="brush">ブラシ</param>
        /// <param name="pen">ペン</param>
        /// <param name="safePolygon">安全に操作できるポリゴン</param>
        private static void Draw(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 brush,
            ElementPenFragmentDirect2D1 pen,
            Base2D.ElementDrawFragmentContext2D.SafePolyline safePolygon)
        {
            // 補正位置を上から設定
            var supplPos = safePolygon.Bounds.Center;
            var translation = context.GetSuitableTranslation(supplPos);
            var restriction = context.GetDrawRestriction(pen);
            var content = context.CreateBrushAndPen(
                brush,
                pen,
                supplPos,
                restriction,
                translation);
            // No content means nothing to draw; the using block disposes what CreateBrushAndPen
            // made once drawing ends.
            if (content == null) return;
            using (content)
            {
                // 補正値が存在するなら
                if (translation != null)
                {
                    // 変形オブジェクトを追加
                    context.PushTransform(-translation.Value);
                    // The polygon is moved by the translation while the pushed transform applies
                    // its negation, so the two cancel and the shape lands at its original place.
                    safePolygon.Translate(translation.Value);
                }
                try
                {
                    Draw(context, content, safePolygon.Polygon);
                }
                finally
                {
                    // The pop uses the same condition as the push, so the transform stack stays
                    // balanced even if drawing throws.
                    if (translation != null)
                        context.PopTransform();
                }
            }
        }

        /// <summary>
        /// 描画する。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        public override void Draw(
            ElementDrawFragmentContextDirect2D1 context)
        {
            // あり得えない場合を除外
            var points = this.polygon.Points;
            if (points == null) return;
            // Zero or one point is skipped; two points still go on and are drawn as a degenerate
            // closed figure.
            if (points.Length < 2) return;

            // 必要なら変形行列を適用する
            Polygon2D newPoints = this.polygon;
            Matrix2D? matrix = this.matrix;
            if (matrix != null)
            {
                // Transforming a clone keeps the stored polygon's points unchanged across repeated
                // draws.
                newPoints = this.polygon.Clone();
                newPoints.Transform(matrix.Value);
            }

            // ポイントを描画する
            DrawPolygon(context, this.brush, this.pen, newPoints);
        }

        /// <summary>
        /// 座標をDirect2D用に変換する
        /// </summary>
        /// <param name="pnt">座標</param>
        /// <returns></returns>
        private static Point2F ToPoint2F(Vector2 pnt)
        {
            return GeometryConverter.ToDirect2D(pnt);
        }

        #endregion
    }
}
