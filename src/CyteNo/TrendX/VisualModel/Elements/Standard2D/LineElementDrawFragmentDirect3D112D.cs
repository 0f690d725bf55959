/*
 * Holds one line segment with its pen and an optional object transform, and draws it on a
 * Direct3D11 2D context. The public Draw transforms a local copy when a matrix is given and passes
 * it to DrawLine. DrawLine asks context.GetSafeLine for a line of safe size, and draws nothing
 * when that returns null. The private Draw then creates the device pen and, when the context asks
 * for it, moves the line toward the origin under a pushed opposite translation. That translation
 * is popped in a finally block after DrawLine.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using sysw = System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 線要素の Direct3D11 2D グラフィック要素の描画情報を保持するクラス
    /// </summary>
    public sealed class LineElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        /// <summary>
        /// Pen description; context.CreatePen turns it into a device pen when drawing.
        /// </summary>
        private readonly ElementPenFragmentDirect3D112D pen;
        /// <summary>
        /// Optional object transform; when null, the stored line is drawn as it is.
        /// </summary>
        private readonly Matrix2D? matrix;
        private readonly Line2D line;

        #region 初期化・解放
        /// <summary>
        /// 初期化
        /// </summary>
        public LineElementDrawFragmentDirect3D112D(
         ElementPenFragmentDirect3D112D pen,
         Matrix2D? matrix,
         Line2D line)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.line = line;
        }
        #endregion
        #region 描画

        /// <summary>
        /// Draws a line already limited by GetSafeLine. It returns silently if the context cannot
        /// create a pen.
        /// </summary>
        private static void Draw(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D fragmentPen, Line2D drawnLine)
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
                Vector2 center = drawnLine.Center;

                // オブジェクトをサイズに収めるための平行移動が必要であるか
                Vector2? translation = context.GetSuitableTranslation(center);
                // The translation comes from the line's centre but is added to its Origin. The
                // direction vector is unchanged, so the whole segment moves, and the pushed
                // -translation cancels the move on screen.
                if (translation != null)
                {
                    // 座標系を平行移動させる
                    context.PushTransform(-translation.Value);

                    // オブジェクトに平行移動
                    drawnLine.Origin += translation.Value;
                }

                /* オブジェクトの描画開始 */
                try
                {
                    // オブジェクトを描画する
                    context.DrawLine(pen, drawnLine);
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
        /// Shared entry for line drawing: it limits the line before drawing it.
        /// </summary>
        internal static void DrawLine(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D fragmentPen, Line2D drawnLine)
        {
            // 線を安全な正常な大きさで取得する
            //     極端に大きい線はなしに出来る場合取得できません
            Line2D? safeLine = context.GetSafeLine(drawnLine, fragmentPen);
            // A null result means the context judged the line removable, so nothing is drawn.
            if (safeLine == null) return;

            // 取得した線を実際に描く対象にする
            drawnLine = safeLine.Value;

            Draw(context, fragmentPen, drawnLine);
        }

        /// <summary>
        /// 描画情報に基づいて、指定したコンテキストに図形を描画します。
        /// </summary>
        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            // 描画する線
            Line2D drawnLine = line;

            // オブジェクト変換の指定があるとき
            if (matrix != null)
            {
                // 描画する線に座標変換する
                drawnLine.Transform(matrix.Value);
            }

            // The pen, and the line after any transform, go through the same safe-size check as
            // the other callers of DrawLine.
            DrawLine(context, pen, drawnLine);
        }

        #endregion
    }
}
