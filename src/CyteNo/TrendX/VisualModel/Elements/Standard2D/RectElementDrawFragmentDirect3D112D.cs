/*
 * Draws a rectangle element with a fill brush and an outline pen through a Direct3D 11 2D context.
 * Without a matrix, Draw uses the rectangle as stored. With a matrix, Draw runs it through
 * Rect2D.TransformSuitably and hands the result to this class, the rotated-rectangle fragment or
 * the polygon fragment. An axis-aligned rectangle first passes a size check: sizes the context
 * accepts are drawn as a rectangle in shifted local coordinates, and the rest as a four-point
 * polygon. Resource keeping is forwarded to the brush only.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>
    /// Direct3D11をバックエンドとした長方形描画の実装です。
    /// </summary>
    public sealed class RectElementDrawFragmentDirect3D112D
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
        /// Rectangle in the element's own coordinates; the matrix, when present, is applied at draw
        /// time in Draw.
        /// </summary>
        private readonly Rect2D rect;

        /// <summary>
        /// 与えられた要素データを用いて、長方形描画実装クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="brush">長方形を描く際に用いるブラシ情報を表したオブジェクトへの参照。</param>
        /// <param name="pen">長方形を描く際に用いるペン情報を表したオブジェクトへの参照。</param>
        /// <param name="matrix">要素の描画を変形させる変換行列、変形させる必要がない場合はnullを指定してください。</param>
        /// <param name="rect">描画する長方形。</param>
        public
        RectElementDrawFragmentDirect3D112D(
            ElementBrushFragmentDirect3D112D brush,
            ElementPenFragmentDirect3D112D pen,
            Matrix2D? matrix,
            Rect2D rect)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            this.rect = rect;
        }

        /// <inheritdoc />
        public override Boolean
        KeepResources()
        {
            // Starts at true and is ANDed with the brush result, so without a brush the answer is
            // true; the pen takes no part.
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
            // Mirrors KeepResources: only the brush is released.
            if (brush != null) {
                brush.UnkeepResources();
            }
        }

        /// <param name="p_Context">描画コンテキスト</param>
        /// <param name="p_Brush">ブラシ描画</param>
        /// <param name="p_Pen">ペン描画</param>
        /// <param name="p_Rect">描画対象となる長方形</param>
        private static void
        DrawSafeRect(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementBrushFragmentDirect3D112D p_Brush,
            ElementPenFragmentDirect3D112D p_Pen,
            Rect2D p_Rect)
        {
            // 長方形の実際の座標系は巨大になりがちです。(例えば、ユーザーが1Fのフロア全体を囲む)
            // しかし、Direct3DはViewportやHardwareの影響を受ける都合上、数km以上の座標系で実際の描画を行うと
            // 画面上に正しい描画が行われない現象が発生します。
            // (例えば、僅かに長方形であるべき線が三角形になったりします。)
            // (なお、この問題は座標精度より少し手前で現れるので巨大座標系と精密描画の両立において致命的です)
            // (&例え座標精度が高いものでも、「実際の座標」が巨大になると画面上の描画が死にます)
            // この問題に対処するためには、全体座標系から部分座標系へ焦点を代えて描画を試みる必要がある事がわかっています。

            Vector2 a_Position = p_Rect.Center;

            // The translation is derived from the rectangle's centre and is passed, together with
            // that centre, to CreateBrushAndPen, so it must be computed before the brush and pen
            // are created.
            Vector2? a_Translation =
                p_Context.GetSuitableTranslation(a_Position);

            DrawRestrictionDirect3D112D a_DrawRestriction =
                p_Context.GetDrawRestriction(p_Pen);

            ElementBrushAndPenDirect3D112D a_FullBrushAndPen =
                p_Context.CreateBrushAndPen(p_Brush, p_Pen, a_Position, a_DrawRestriction, a_Translation);

            // No brush-and-pen from the context means nothing is drawn, and no transform has been
            // pushed yet.
            if (a_FullBrushAndPen == null) {
                return;
            }

            try {
                if (a_Translation != null) {
                    p_Context.PushTransform(-a_Translation.Value);
                    // Rect2D is a value type (it is used as Rect2D?), so moving the origin changes
                    // only this local copy, not the caller's value or the stored field. The pushed
                    // -t transform cancels this +t shift in the final placement.
                    p_Rect.Origin = p_Rect.Origin + a_Translation.Value;
                }

                try {
                    p_Context.DrawRect(a_FullBrushAndPen, p_Rect);
                }
                finally {
                    // Popped in finally to keep the transform stack balanced if DrawRect throws;
                    // the outer finally then disposes the brush and pen.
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
        /// Fallback for sizes the context rejects: the rectangle's points become a Polygon2D, which
        /// the polygon fragment draws with the same brush and pen.
        /// </summary>
        private static void
        DrawPolygon(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementBrushFragmentDirect3D112D p_Brush,
            ElementPenFragmentDirect3D112D p_Pen,
            Rect2D p_Rect)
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
            Rect2D p_Rect)
        {
            Vector2 a_Size = p_Rect.Size;

            // Only the size is checked here; the position is handled by the translation in
            // DrawSafeRect.
            return p_Context.IsSafeSize(a_Size);
        }

        private static void
        DrawRect(
            ElementDrawFragmentContextDirect3D112D p_Context,
            ElementBrushFragmentDirect3D112D p_Brush,
            ElementPenFragmentDirect3D112D p_Pen,
            Rect2D p_Rect)
        {
            // A size the context accepts takes the translated rectangle draw; any other size goes
            // to the polygon fallback.
            if (IsSafeRect(p_Context, p_Rect))
            {
                DrawSafeRect(p_Context, p_Brush, p_Pen, p_Rect);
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
            Int32 a_Relation = 0;

            Rect2D a_Rect = this.rect;
            RotatedRect2D a_RotatedRect;
            Polygon2D a_Polygon;

            Matrix2D? a_Matrix = this.matrix;

            // Without a matrix the stored rectangle is drawn directly and TransformSuitably is
            // skipped.
            if (a_Matrix == null)
            {
                DrawRect(context, this.brush, this.pen, a_Rect);
                return;
            }

            // TransformSuitably returns how the transformed rectangle is best represented and
            // fills the matching out value: 0 reads a_Rect, 1 reads a_RotatedRect and 2 reads
            // a_Polygon. The initial 0 is always overwritten here.
            a_Relation =
                Rect2D.TransformSuitably(
                    a_Rect,
                    a_Matrix.Value,
                    out a_Rect,
                    out a_RotatedRect,
                    out a_Polygon);

            switch (a_Relation) {
                case 0:
                    DrawRect(
                        context,
                        this.brush,
                        this.pen,
                        a_Rect);
                    break;

                // Case 1 goes to the rotated-rectangle fragment, which applies its own size check
                // before drawing.
                case 1:
                    RotatedRectElementDrawFragmentDirect3D112D.DrawRotatedRect(
                        context,
                        this.brush,
                        this.pen,
                        a_RotatedRect);
                    break;

                case 2:
                    PolygonElementDrawFragmentDirect3D112D.DrawPolygonBrushAndPen(
                        context,
                        this.brush,
                        this.pen,
                        a_Polygon);
                    break;

                // Any other relation value draws nothing.
                default:
                    // no render
                    break;
            }
        }
    }
}
