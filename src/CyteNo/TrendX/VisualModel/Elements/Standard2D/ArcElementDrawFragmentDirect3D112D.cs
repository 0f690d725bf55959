/*
 * Holds one arc with its pen and an optional object transform, and draws it on a Direct3D11 2D
 * context. The public Draw runs the matrix through Arc2D.TransformSuitably. That call yields
 * either another circular arc (code 0) or an elliptical arc (code 1), and an elliptical arc is
 * handed to the elliptical-arc fragment. Circular arcs go through DrawArc. If context.IsSafeSize
 * accepts a size estimate of twenty times the radius, the arc is drawn directly. Otherwise it is
 * flattened into a polyline and drawn by the polyline fragment. Direct drawing may move the arc
 * toward the origin under a pushed opposite translation, which is popped in a finally block.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 円弧要素の Direct3D11 2D グラフィック要素の描画情報を保持するクラス
    /// </summary>
    public sealed class ArcElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        /// <summary>
        /// Pen description only; the device pen is created from it by context.CreatePen each time
        /// the arc is drawn directly.
        /// </summary>
        private readonly ElementPenFragmentDirect3D112D pen;
        /// <summary>
        /// Optional object transform; when null, the stored arc is drawn as it is.
        /// </summary>
        private readonly Matrix2D? matrix;
        private readonly Arc2D arc;

        #region 初期化・解放
        /// <summary>
        /// 初期化
        /// </summary>
        public ArcElementDrawFragmentDirect3D112D(
         ElementPenFragmentDirect3D112D pen,
         Matrix2D? matrix,
         Arc2D arc)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.arc = arc;
        }
        #endregion
        #region 描画

        /// <summary>
        /// Direct path: builds a device pen under the context's draw restriction and draws the arc.
        /// It returns without drawing when no pen can be created.
        /// </summary>
        private static void Draw(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D fragmentPen, Arc2D drawnArc)
        {
            // 描画に使用する Direct3D11 のリソースを設定する
            DrawRestrictionDirect3D112D restriction = context.GetDrawRestriction(fragmentPen); 

            // ペンを使用する
            using (ElementPenDirect3D112D pen = context.CreatePen(fragmentPen, restriction))
            {
                // ペンが作成できなかった＆線なので処理終了
                if (pen == null) return;

                /* 座標変換を使用して１つの書き込みで描き込める大きさにする */
                // 中心点の取得
                Rect2D bounds = drawnArc.Bounds;
                // The centre of the bounding box, not the arc's own centre, decides whether a
                // translation is needed.
                Vector2 center = bounds.Center;

                // オブジェクトをサイズに収めるための平行移動が必要であるか
                Vector2? translation = context.GetSuitableTranslation(center);
                // The coordinate system is shifted by minus the translation and the arc's centre
                // by plus it, so the two offsets cancel in the drawn position. For example,
                // translation (-1000, 0) moves a centre at (1000, 5) to (0, 5) and pushes (1000,
                // 0).
                if (translation != null)
                {
                    // 座標系を平行移動させる
                    context.PushTransform(-translation.Value);

                    // オブジェクトに平行移動
                    drawnArc.Center += translation.Value;
                }

                /* オブジェクトの描画開始 */
                try
                {
                    // オブジェクトを描画する
                    context.DrawArc(pen, drawnArc);
                }
                // オブジェクトの描画終了
                finally
                {
                    // オブジェクトを平行移動させる必要があったか
                    if (translation != null)
                    {
                        // 平行移動を解除する
                        context.PopTransform();
                    }
                }
            }
        }
        /// <summary>
        /// Fallback path for arcs too large to draw directly: the context is passed to the
        /// conversion, and the resulting polyline goes through the polyline fragment's shared
        /// drawing routine.
        /// </summary>
        private static void DrawPolyline(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D fragmentPen, Arc2D drawnArc)
        {
            // Arc2D から Polyline2D へ変換する
            Polyline2D polyline;
            polyline = PseudoGeometryExtensions.ToPseudoPolyline(drawnArc, context);

            // Polyline2D を描画する
            PolylineElementDrawFragmentDirect3D112D.DrawPolyline(context, fragmentPen, polyline);
        }

        /// <summary>
        /// Estimates the drawn size as the diameter times ten. A radius of 50 gives 1000, which
        /// context.IsSafeSize must accept for direct drawing.
        /// </summary>
        private static bool IsCompletory(ElementDrawFragmentContextDirect3D112D context, Arc2D drawnArc)
        {
            // 描画される長さの目安
            double length = drawnArc.Radius * 2 * 10;

            return context.IsSafeSize(length);
        }

        /// <summary>
        /// Shared entry for circular arcs, used by the public Draw. It picks direct drawing or the
        /// polyline fallback.
        /// </summary>
        internal static void DrawArc(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D fragmentPen,
            Arc2D drawnArc)
        {
            // 安全な大きさで描画できるか
            if (IsCompletory(context, drawnArc))
            {
                Draw(context, fragmentPen, drawnArc);
                return;
            }

            // Arc2D から Polyline2D に変換して描画する
            DrawPolyline(context, fragmentPen, drawnArc);
        }

        /// <summary>
        /// 描画情報に基づいて、指定したコンテキストに図形を描画します。
        /// </summary>
        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            // 描画する図形
            int method = 0;
            // When there is no matrix, method stays 0 and the stored arc is drawn unchanged.
            Arc2D drawnArc = arc;
            // Filled only when TransformSuitably returns 1.
            EllipticalArc2D ellipticalArc = default(EllipticalArc2D);

            // オブジェクト変換の指定があるか
            if (matrix != null)
            {
                // 楕円に対して座標変換する
                method = Arc2D.TransformSuitably(arc,
                                                      matrix.Value,
                                                      out drawnArc,
                                                      out ellipticalArc);
            }

            // 描画する
            switch (method)
            {
                // 楕円ではない
                case 0:
                    // Code 0: the transformed result is still a circular arc, in drawnArc.
                    DrawArc(context, pen, drawnArc);
                    break;

                // 楕円である
                case 1:
                    // Code 1: the transform turned the arc into an ellipse section. Any return
                    // value other than 0 or 1 draws nothing.
                    EllipticalArcElementDrawFragmentDirect3D112D.DrawEllipticalArcFragment(context, pen, ellipticalArc);
                    break;
            }
        }

        #endregion
    }
}
