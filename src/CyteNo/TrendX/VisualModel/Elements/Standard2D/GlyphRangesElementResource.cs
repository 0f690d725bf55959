/*
 * Splits a glyph sequence into line ranges that fit the width of an alignment rectangle. Before
 * splitting, the font and that width are carried through the rectangle's rotation angle and the
 * optional element-to-section matrix.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using Devices.Gdi2D;
    using Math;
    using Math.Geometry2D;
    using System.Drawing;

    /// <summary>
    /// 複数行の文字列のグリフの範囲の資源を表すクラス
    /// </summary>
    public sealed class GlyphRangesElementResource
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="modifier">要素の操作のための修飾</param>
        /// <param name="glyphsResource">グリフの資源</param>
        /// <param name="font">文字列の描画のためのフォント</param>
        /// <param name="alignmentRect">文字列の配置のための矩形</param>
        public GlyphRangesElementResource(OperationElementModifier modifier, GlyphsElementResource glyphsResource, Base2D.Font font, RotatedRect2D alignmentRect)
        {
            var glyphs = glyphsResource.Glyphs;

            // With no glyphs the constructor returns early, leaving GlyphRanges null.
            if (glyphs == null)
            {
                return;
            }

            var radian = alignmentRect.Angle;
            var to = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            // The font and the maximum length are both converted with the same angle and matrix,
            // so Split compares them in one coordinate space.
            font = CyteNo.TrendX.VisualModel.Base2D.TextUtility.TransformFont(font, radian, to);

            var maximumLength = alignmentRect.Size.X;

            // With no matrix the rectangle's own width is the line limit.
            if (to != null)
            {
                maximumLength = Base2D.RectUtility.TransformWidthOrthogonally(maximumLength, radian, to.Value);
            }

            this.FGlyphRanges = Base2D.MultilineTextUtility.Split(font, glyphs, maximumLength);
        }

        /// <summary>
        /// グリフの範囲のリスト
        /// </summary>
        internal Base2D.TextUtility.GlyphRange[] GlyphRanges
        {
            get
            {
                // Null when the glyph resource had no glyphs.
                return this.FGlyphRanges;
            }
        }

        /// <summary>
        /// グリフの範囲のリスト
        /// </summary>
        private readonly Base2D.TextUtility.GlyphRange[] FGlyphRanges;
    }
}
