/*
 * Draws a rotated rectangle element with a fill brush and an outline pen through a Direct3D 11 2D
 * context. Without a matrix, DrawRotatedRect checks the size with the context. It then either
 * draws the rotated rectangle in shifted local coordinates or falls back to a four-point polygon.
 * The rectangle fragment also calls this internal method when its transform yields a rotated
 * rectangle. With a matrix, Draw always converts the shape to a polygon and draws it through the
 * polygon fragment. Resource keeping is forwarded to the brush only.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>
    /// Direct3D11をバックエンドとした回転した長方形描画
    /// </summary>
    public sealed class RotatedRectElementDrawFragmentDirect3D112D
        : ElementDrawFragmentDirect3D112D
    {
        /// <summary>
        /// 構成する要素を描く際に用いるブラシメソッド
        /// </summary>
        private readonly ElementBrushFragmentDirect3D112D brush;

        /// <summary>
        /// 構成する要素を描く際に用いるペンメソッド
        /// </summary>
        private readonly ElementPenFragmentDirect3D112D pen;

        /// <summary>
        /// 構成する要素を描く際の実際の形状への変形を与えるワールド変換行列です。
        /// 形状の変形の必要が無い場合は、nullである事が望ましい(そのように要素が構成されている事が望ましい)です。
        /// </summary>
        private readonly Matrix2D? matrix;

        /// <summary>
        /// 回転長方形
        /// </summary>
        private readonly RotatedRect2D rotatedRect;

        /// <summary>
        /// 与えられた要素データを用いて、回転した長方形描画実装クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="brush">長方形を描く際に用いるブラシ情報を表したオブジェクトへの参照。</param>
        /// <param name="pen">長方形を描く際に用いるペン情報を表したオブジェクトへの参照。</param>
        /// <param name="matrix">要素の描画を変形させる変換行列、変形させる必要がない場合はnullを指定してください。</param>
        /// <param name="rotatedRect">描画する回転した矩形</param>
        public
        RotatedRectElementDrawFragmentDirect3D112D(
            ElementBrushFragmentDirect3D112D brush,
            ElementPenFragmentDirect3D112D pen,
            Matrix2D? matrix,
            RotatedRect2D rotatedRect)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.rotatedRect = rotatedRect;
        }

        /// <inheritdoc />
        public override Boolean
        KeepResources()
        {
            // Starts at true and is ANDed with the brush result, so with no brush it returns true;
            // the pen is not consulted.
            Boolean a_KeepResources = true;

            if (brush != null) {
                a_KeepResources &=
                    brush.KeepResources();
            }

            return a_KeepResources;
        }

        /// <inheritdoc />
        public override void
        UnkeepResources()
        {
            // Releases only the brush, matching KeepResources.
            if (brush != null) {
                brush.UnkeepResources();
            }
        }

        /// <param name="p_Context">描画コンテキスト</param>
        /// <param name="p_Brush">ブラシ描画</param>
        /// <param name="p_Pen">ペン描画</param>
        /// <param name="p_Rect">描画対象となる長方形</param>
        private static void
        DrawSafeRotatedRect(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementBrushFragmentDirect3D112D p_Brush,
            ElementPenFragmentDirect3D112D p_Pen,
            RotatedRect2D p_Rect)
        {
            // 長方形の実際の座標系は巨大になりがちです。(例えば、ユーザーが1Fのフロア全体を囲む)
            // しかし、Direct3DはViewportやHardwareの影響を受ける都合上、数km以上の座標系で実際の描画を行うと
            // 画面上に正しい描画が行われない現象が発生します。
            // (例えば、僅かに長方形であるべき線が三角形になったりします。)
            // (なお、この問題は座標精度より少し手前で現れるので巨大座標系と精密描画の両立において致命的です)
            // (&例え座標精度が高いものでも、「実際の座標」が巨大になると画面上の描画が死にます)
            // この問題に対処するためには、全体座標系から部分座標系へ焦点を代えて描画を試みる必要がある事がわかっています。

            Vector2 a_Position = p_Rect.Center;

            // Computed before CreateBrushAndPen because both the translation and the centre are
            // passed to it.
            Vector2? a_Translation =
                p_Context.GetSuitableTranslation(a_Position);

            DrawRestrictionDirect3D112D a_DrawRestriction =
                p_Context.GetDrawRestriction(p_Pen);

            ElementBrushAndPenDirect3D112D a_FullBrushAndPen =
                p_Context.CreateBrushAndPen(p_Brush, p_Pen, a_Position, a_DrawRestriction, a_Translation);

            // A null brush-and-pen means nothing is drawn; no transform has been pushed at this
            // point.
            if (a_FullBrushAndPen == null) {
                return;
            }

            try {
                if (a_Translation != null) {
                    p_Context.PushTransform(-a_Translation.Value);
                    // The +t shift of the origin and the pushed -t transform cancel, so placement
                    // is unchanged while the coordinates handed to the draw stay small; e.g. with
                    // centre (8000, -2000) and t = (-8000, 2000) the centre maps to (0, 0).
                    p_Rect.Origin = p_Rect.Origin + a_Translation.Value;
                }

                try {
                    p_Context.DrawRotatedRect(a_FullBrushAndPen, p_Rect);
                }
                finally {
                    // Popped in finally so the transform stack stays balanced if DrawRotatedRect
                    // throws; the outer finally then disposes the brush and pen.
                    if (a_Translation != null) {
                        p_Context.PopTransform();
                    }
                }
            }
            finally {
                if (a_FullBrushAndPen != null) {
                    a_FullBrushAndPen.Dispose();
                }
            }
        }

        /// <summary>
        /// Fallback for sizes the context rejects: the corner points become a Polygon2D, which the
        /// polygon fragment draws with the same brush and pen.
        /// </summary>
        private static void
        DrawPolygon(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementBrushFragmentDirect3D112D p_Brush,
            ElementPenFragmentDirect3D112D p_Pen,
            RotatedRect2D p_Rect)
        {
            Polygon2D a_Polygon = new Polygon2D(p_Rect.Points);

            PolygonElementDrawFragmentDirect3D112D.DrawPolygonBrushAndPen(
                p_Context,
                p_Brush,
                p_Pen,
                a_Polygon);
        }

        private static Boolean
        IsSafeRect(
            ElementDrawFragmentContextDirect3D112D p_Context,
            RotatedRect2D p_Rect)
        {
            Vector2 a_Size = p_Rect.Size;

            return p_Context.IsSafeSize(a_Size);
        }

        /// <summary>
        /// Size decides the path: sizes the context accepts take the translated rotated-rectangle
        /// draw, and all others take the polygon fallback.
        /// </summary>
        internal static void
        DrawRotatedRect(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementBrushFragmentDirect3D112D p_Brush,
            ElementPenFragmentDirect3D112D p_Pen,
            RotatedRect2D p_Rect)
        {
            if (IsSafeRect(p_Context, p_Rect))
            {
                DrawSafeRotatedRect(p_Context, p_Brush, p_Pen, p_Rect);
            }
            else
            {
                DrawPolygon(p_Context, p_Brush, p_Pen, p_Rect);
            }
        }

        /// <inheritdoc />
        public override void
        Draw(
            ElementDrawFragmentContextDirect3D112D context)
        {
            // Without a matrix the stored rotated rectangle goes through the size check in
            // DrawRotatedRect.
            Matrix2D? a_Matrix = matrix;

            if (a_Matrix == null) {
                DrawRotatedRect(context, brush, pen, rotatedRect);
                return;
            }

            // With a matrix the result is a Polygon2D, so this path goes straight to the polygon
            // fragment and does not use the size check in DrawRotatedRect.
            Polygon2D a_Polygon =
                RotatedRect2D.
                Transform(rotatedRect, a_Matrix.Value);

            PolygonElementDrawFragmentDirect3D112D.DrawPolygonBrushAndPen(
                context,
                brush,
                pen,
                a_Polygon);
        }
    }
}
