/*
 * Holds one rotated rectangle with fill and outline colours and an optional 4x4 transform, and
 * draws it on a Direct3D11 context. The colours are packed into ARGB integers once, in the
 * constructor. Draw takes the RectFragmentResource that the context keeps for this element type
 * and hands it the packed colours, rectangle and angle. When a matrix is set, it is pushed before
 * that call and popped in a finally block, so an exception cannot leave it on the context's
 * transform stack.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 矩形要素の Direct3D11 グラフィック要素の描画情報を保持するクラス
    /// </summary>
    public sealed class RectElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
    {
        /// <summary>
        /// Fill colour, packed by ColorType.ToArgb.
        /// </summary>
        private readonly uint brushColor;
        private readonly uint penColor;
        /// <summary>
        /// Optional transform; when null, the rectangle is drawn without pushing a matrix.
        /// </summary>
        private readonly Matrix4? matrix;
        private readonly Rect2D rect;
        /// <summary>
        /// Rotation of the rectangle, passed unchanged to the resource's Draw.
        /// </summary>
        private readonly double angle;

        /// <summary>
        /// 初期化
        /// </summary>
        public RectElementDrawFragmentDirect3D11(
         System.Windows.Media.Color brushColor,
         System.Windows.Media.Color penColor,
         Matrix4? matrix,
         Rect2D rect,
         double angle)
        {
            // Both colours are converted here, so each Draw call passes plain uint values.
            this.brushColor = CyteNo.TrendX.Framework.ColorType.ToArgb(brushColor);
            this.penColor = CyteNo.TrendX.Framework.ColorType.ToArgb(penColor);
            this.matrix = matrix;
            this.rect = rect;
            this.angle = angle;
        }

        #region 描画
        /// <summary>
        /// 指定したコンテキストに図形を描画します
        /// </summary>
        public override void Draw(ElementDrawFragmentContextDirect3D11 context)
        {
            // The effect resource is looked up on every Draw call, by element type.
            var effect = context.GetElementTypeResource<RectFragmentResource>();

            // オブジェクト変換の指定があるか
            if (matrix != null)
            {
                // オブジェクト変換を指定する
                context.PushTransform(matrix.Value);
            }

            // The finally block pops only when a matrix was pushed, keeping pushes and pops
            // paired.
            try
            {
                effect.Draw(brushColor, penColor, rect, angle);
            }
            finally
            {
                // オブジェクト変換の指定があるか
                if(matrix != null)
                {
                    // オブジェクト変換を解除する
                    context.PopTransform();
                }
            }
        }
        #endregion
    }
}
