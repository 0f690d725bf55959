/*
 * Draws a polyline with a pen only. Draw applies the optional matrix to a copy of the stored
 * polyline and passes it to DrawPolyline, which asks the context for a safe form. If the context
 * returns edges, each segment is culled by its rough bounds against the viewport clip and drawn
 * through the line element helper. Otherwise a pen is created, the points are shifted by a
 * suitable translation with a compensating pushed transform, and the whole polyline is stroked in
 * one call. DrawLines is also called by the polygon fragment to stroke polygon edges.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using CyteNo.TrendX.Graphics.Direct2D1;
    using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
    using CyteNo.TrendX.VisualModel.Base2D;

    /// <summary>
    /// ポリライン要素描画成分
    /// Direct2D1用
    /// </summary>
    public sealed class PolylineElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        // 成分
        private readonly ElementPenFragmentDirect2D1 pen;
        private readonly Matrix2D? matrix;
        private readonly Polyline2D polyline;

        // 座標変換のキャッシュ
        private static Func<Vector2, Point2F> pointsCache;

        /// <summary>
        /// 特定の線分を使ってポリラインを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="pen">ペン</param>
        /// <param name="polyline">ポリライン</param>
        /// <param name="flag">フラグ</param>
        internal static void DrawPolylinePoints(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenDirect2D1 pen,
            Polyline2D polyline,
            bool flag)
        {
            var points = polyline.Points;
            // The points are converted eagerly into an array, which DrawPolyline takes.
            var pointsD2dPnt = points.Select(pointsCache ?? (pointsCache = ToPoint2F)).ToArray();
            // The third argument is false here, while the polygon outline passes true; the fourth
            // is the inverse of flag, so the only call shown, with flag false, passes true.
            pen.DrawPolyline(
                context,
                pointsD2dPnt,
                false,
                !flag);
        }

        /// <summary>
        /// 特定のペンを使って安全に操作できるポリラインを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="pen">ペン</param>
        /// <param name="safePolyline">安全に操作できるポリライン</param>
        private static void DrawSafePolyline(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            Base2D.ElementDrawFragmentContext2D.SafePolyline safePolyline)
        {
            var restriction = context.GetDrawRestriction(pen);
            var content = context.CreatePen(pen, restriction);
            // A null pen means nothing can be drawn under this restriction; the using block
            // disposes the created pen after drawing.
            if (content == null) return;
            using (content)
            {
                // 補正位置を上から設定
                var supplPos = safePolyline.Bounds.Center;
                // The translation is chosen from the centre of the polyline bounds.
                var translation = context.GetSuitableTranslation(supplPos);
                // 補正値が存在するなら
                if (translation != null)
                {
                    // 変形オブジェクトを追加
                    context.PushTransform(-translation.Value);
                    // The points are moved by the translation while the pushed transform applies
                    // its negation, so the line is drawn at its original place.
                    safePolyline.Translate(translation.Value);
                }
                try
                {
                    DrawPolylinePoints(context, content, safePolyline.Polyline, false);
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
        /// 特定の線分を使ってポリラインを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="pen">ペン</param>
        /// <param name="safePolyline">安全に操作できるポリライン</param>
        private static void DrawEdges(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            Base2D.ElementDrawFragmentContext2D.SafePolyline safePolyline)
        {
            // Every edge goes through DrawLines, which may skip some against the viewport clip.
            DrawLines(context, pen, safePolyline.Edges);
        }

        /// <summary>
        /// 特定の線分を使ってポリラインを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="pen">ペン</param>
        /// <param name="lines">線分</param>
        internal static void DrawLines(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            IEnumerable<Line2D> lines)
        {
            // 絶対に描き込めない場合
            var clipRange = context.GetViewportClipRect(pen);
            // どれかの線だけ描画に必要な場合は
            foreach (var v in lines)
            {
                // 処理の前の最終検査
                if (clipRange != null)
                {
                    var bounds = v.RoughBounds;
                    // A segment whose rough box misses the clip is skipped; for example, one lying
                    // wholly left of the viewport never reaches the line helper, while one that
                    // touches it is drawn in full.
                    if (bounds.IntersectsWith(clipRange.Value) == false)
                        continue;
                }
                LineElementDrawFragmentDirect2D1.DrawLineFragment(context, pen, v);
            }
        }

        /// <summary>
        /// 特定の線分を使ってポリラインを描画する
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="pen">ペン</param>
        /// <param name="polyline">ポリライン</param>
        internal static void DrawPolyline(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            Polyline2D polyline)
        {
            // A null result means the context found nothing drawable, so nothing is drawn.
            var safePolygon = context.GetSafePolyline(polyline, pen);
            // あり得えない場合
            if (safePolygon == null) return;
            // 描画する
            if (safePolygon.Edges != null)
            {
                // With edges from the context, the polyline is drawn segment by segment instead of
                // as one stroke.
                DrawEdges(context, pen, safePolygon);
                return;
            }
            DrawSafePolyline(context, pen, safePolygon);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pen"></param>
        /// <param name="matrix"></param>
        /// <param name="polyline"></param>
        public PolylineElementDrawFragmentDirect2D1(
            ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix,
            Polyline2D polyline)
        {
            this.pen = pen;
            this.matrix = matrix;
            // The stored polyline is never transformed in place, because Draw clones it again
            // before applying the matrix.
            this.polyline = polyline.Clone();
        }

        /// <summary>
        /// 描画する。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        public override void Draw(
            ElementDrawFragmentContextDirect2D1 context)
        {
            // あり得えない場合を除外
            var points = this.polyline.Points;
            if (points == null) return;
            // Fewer than two points cannot form a segment, so nothing is drawn.
            if (points.Length < 2) return;
            
            // 必要なら変形行列を適用する
            Polyline2D newPoints = this.polyline;
            Matrix2D? matrix = this.matrix;
            if (matrix != null)
            {
                // Transforming a clone keeps the stored points unchanged across repeated draws.
                newPoints = this.polyline.Clone();
                newPoints.Transform(matrix.Value);
            }

            // ポイントを描画する
            DrawPolyline(context, this.pen, newPoints);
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
    }
}
