/*
 * Draws a polyline element through a Direct3D 11 2D drawing context. Draw applies the stored
 * matrix to a clone of the polyline when one is set. The internal static DrawPolyline then asks
 * the context for a SafePolyline and picks one of two routes. If the safe polyline has an Edges
 * array, each edge is drawn as a line. Otherwise the points are drawn as one stroke, with a pen
 * built from the context, inside a temporary translation that is pushed before the draw and popped
 * afterwards.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>
    /// Direct3D11をバックエンドとしたポリラインEleemntDrawFragmentの実装です。
    /// </summary>
    public sealed class PolylineElementDrawFragmentDirect3D112D
        : ElementDrawFragmentDirect3D112D
    {
        /// <summary>
        /// 構成する要素を描く際に用いるペンメソッド
        /// </summary>
        private readonly ElementPenFragmentDirect3D112D pen;

        /// <summary>
        /// 要素のワールド座標
        /// </summary>
        private readonly Matrix2D? matrix;

        /// <summary>
        /// 描画する折れ線を指します。
        /// </summary>
        private readonly Polyline2D polyline;

        /// <summary>
        /// 与えられた要素データを用いて、ポリラインEleemntDrawFragmentの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="pen">折れ線を描く際に用いるペン情報を表したオブジェクトへの参照。</param>
        /// <param name="matrix">要素のワールド座標</param>
        /// <param name="polyline">描画する折れ線の定義を表したオブジェクトへの参照。nullを参照では無い事が必要です。</param>
        public
        PolylineElementDrawFragmentDirect3D112D(
            ElementPenFragmentDirect3D112D pen,
            Matrix2D? matrix,
            Polyline2D polyline)
        {
            this.pen = pen;
            this.matrix = matrix;
            // Clone is called on the argument, so a null polyline throws here rather than at draw
            // time.
            this.polyline = polyline.Clone();
        }

        /// <summary>
        /// Draws a SafePolyline as one stroke: a full pen is built from the pen fragment and the
        /// context's draw restriction, then the points are drawn inside a temporary translation.
        /// </summary>
        private static void
        DrawPolyline(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementPenFragmentDirect3D112D p_Pen,
            ElementDrawFragmentContext2D.SafePolyline p_Polyline)
        {
            DrawRestrictionDirect3D112D a_DrawRestriction =
                p_Context.GetDrawRestriction(p_Pen);

            ElementPenDirect3D112D a_FullPen =
                p_Context.CreatePen(p_Pen, a_DrawRestriction);

            // When the context returns no pen there is nothing to stroke, so the method returns
            // before any transform is pushed.
            if (a_FullPen == null) {
                return;
            }

            try {
                // 折れ線の実際の座標系は巨大になりがちです。
                // (例えば、ユーザーが1Fのフロア全体を囲む)
                // しかし、Direct3DはViewportやHardwareの影響を受ける都合上、数km以上の座標系で実際の描画を行うと
                // 画面上に正しい描画が行われない現象が発生します。
                // (例えば、僅かに長方形であるべき線が三角形になったりします。)
                // (なお、この問題は座標精度より少し手前で現れるので巨大座標系と精密描画の両立において致命的です)
                // (&例え座標精度が高いものでも、「実際の座標」が巨大になると画面上の描画が死にます)
                // この問題に対処するためには、全体座標系から部分座標系へ焦点を代えて描画を試みる必要がある事がわかっています。
                Rect2D a_Rect = p_Polyline.Bounds;
                Vector2 a_Position = a_Rect.Center;

                Vector2? a_Translation =
                    p_Context.GetSuitableTranslation(a_Position);

                // The points are shifted by t and the pushed transform by -t, so the two offsets
                // cancel in the final placement while the coordinates handed to the draw stay
                // small; e.g. bounds centred at (5000, 3000) with t = (-5000, -3000) leave the
                // points near (0, 0). A null translation draws the coordinates unchanged.
                if (a_Translation != null) {
                    p_Context.PushTransform(-a_Translation.Value);
                    p_Polyline.Translate(a_Translation.Value); // 描画だけ行うため

                }

                try {
                    p_Context.DrawPolyline(a_FullPen, p_Polyline.Polyline.Points, false);
                }
                finally {
                    // Popped in finally so the context's transform stack stays balanced even if
                    // the draw throws; the outer finally then disposes the pen.
                    if (a_Translation != null) {
                        p_Context.PopTransform();
                    }
                }
            }
            finally {
                if (a_FullPen != null) {
                    a_FullPen.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws the safe polyline edge by edge through the line fragment. With no viewport clip
        /// rect every edge is drawn; otherwise an edge whose rough bounds miss the clip rect is
        /// skipped.
        /// </summary>
        internal static void
        DrawEdges(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementPenFragmentDirect3D112D p_Pen,
            ElementDrawFragmentContext2D.SafePolyline p_Polyline)
        {
            // Lineの描画で代用する
            Rect2D? a_ViewportClipRect =
                p_Context.GetViewportClipRect(p_Pen);

            Line2D[] a_Edges = p_Polyline.Edges;

            for (Int32 a_Index = 0; a_Index < a_Edges.Length; a_Index++) {
                /// <summary>
                /// スコープ内の直線を描画する際の反映で用いるEdge
                /// </summary>
                Line2D a_Edge = a_Edges[a_Index];

                /// <summary>
                /// 直線のバウンディングボックスについて事前判定を行う結果を得ます。
                /// </summary>
                Boolean a_IntersectsWith =
                    a_ViewportClipRect == null ||
                    a_Edge.RoughBounds.IntersectsWith(
                        a_ViewportClipRect.Value);

                if (a_IntersectsWith) {
                    LineElementDrawFragmentDirect3D112D.DrawLine(p_Context, p_Pen, a_Edge);
                }
            }
        }

        /// <summary>
        /// The context converts the polyline into a SafePolyline for this pen, and a null result
        /// means nothing is drawn. A non-null Edges array selects edge-wise line drawing; otherwise
        /// the whole polyline is drawn as one stroke.
        /// </summary>
        internal static void
        DrawPolyline(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementPenFragmentDirect3D112D p_Pen,
            Polyline2D p_Polyline)
        {
            ElementDrawFragmentContext2D.SafePolyline a_Polyline =
                p_Context.GetSafePolyline(p_Polyline, p_Pen);

            if (a_Polyline == null) {
                return;
            }

            if (a_Polyline.Edges != null) {
                DrawEdges(
                    p_Context,
                    p_Pen,
                    a_Polyline);
            }
            else {
                DrawPolyline(
                    p_Context,
                    p_Pen,
                    a_Polyline);
            }
        }

        /// <inheritdoc />
        public override void
        Draw(
            ElementDrawFragmentContextDirect3D112D context)
        {
            // Null points or fewer than two points draw nothing. With a matrix, the transform is
            // applied to a clone, so the stored polyline is not transformed in place by repeated
            // Draw calls.
            if (polyline.Points != null && polyline.Points.Length >= 2) {
                Polyline2D a_Polyline = this.polyline;

                Matrix2D? a_Matrix = matrix;

                if (a_Matrix != null) {
                    a_Polyline = a_Polyline.Clone();
                    a_Polyline.Transform(a_Matrix.Value);
                }

                DrawPolyline(
                    context,
                    pen,
                    a_Polyline);
            }
        }
    }
}
