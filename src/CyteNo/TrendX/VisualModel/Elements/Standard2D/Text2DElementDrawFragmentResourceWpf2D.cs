/*
 * Caches the WPF drawing for a text element built from glyphs that were already looked up.
 * UpdateDrawing returns early when its arguments match the stored key; otherwise it stores them,
 * clears Drawing and rebuilds it. The fill and outline brushes come from the two ARGB colours, and
 * the typefaces come from the glyph resource. The drawing is made by TextUtility when no glyph
 * ranges are given, or by MultilineTextUtility when they are. The caller reads Drawing afterwards.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System;
    using System.ComponentModel;

    using CyteNo.TrendX.VisualModel.Base2D;

    /// <summary>文字列2D要素の描画フラグメントリソース（Wpf）です。</summary>
    public sealed class Text2DElementDrawFragmentResourceWpf2D
    {
        /// <summary>
        /// Like the table resource, the drawing is rebuilt only when the colours, glyphs, font,
        /// alignment or rectangles differ from the ones last seen.
        /// </summary>
        private bool isInitialized;
        private uint keyColor;
        private uint keyOutlineColor;
        private GlyphsElementResource keyGlyphs;
        private GlyphRangesElementResource keyGlyphRanges;
        private CyteNo.TrendX.VisualModel.Base2D.Font keyFont;
        private TextAlignment keyAlignment;
        private CyteNo.TrendX.Math.Geometry2D.RotatedRect2D keyAlignmentRect;
        private CyteNo.TrendX.Math.Geometry2D.RotatedRect2D keyTextRect;

        /// <summary>初期化します。</summary>
        public Text2DElementDrawFragmentResourceWpf2D()
        {
        }

        /// <summary>廃止予定です。</summary>
        /// <param name="isMultiline">複数行であるか。</param>
        [Obsolete(nameof(Text2DElementDrawFragmentResourceWpf2D) + "()")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Text2DElementDrawFragmentResourceWpf2D(bool isMultiline)
        {
        }

        internal System.Windows.Media.Drawing Drawing { get; private set; }

        internal void UpdateDrawing(GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, uint outlineColor, uint color, CyteNo.TrendX.VisualModel.Base2D.Font font, TextAlignment alignment, CyteNo.TrendX.Math.Geometry2D.RotatedRect2D alignmentRect, CyteNo.TrendX.Math.Geometry2D.RotatedRect2D textRect)
        {
            // キー情報が更新されていない場合、描画フラグメントを更新しない
            if (this.isInitialized && this.keyColor == color && this.keyOutlineColor == outlineColor && this.keyGlyphs == glyphsResource
                && this.keyGlyphRanges == glyphRangesResource && object.Equals(this.keyFont, font) && this.keyAlignment == alignment
                && object.Equals(this.keyAlignmentRect, alignmentRect) && object.Equals(this.keyTextRect, textRect))
            {
                return;
            }

            // キー情報を保持し、描画フラグメントを破棄する
            this.isInitialized = true;
            this.keyColor = color;
            this.keyOutlineColor = outlineColor;
            this.keyGlyphs = glyphsResource;
            this.keyGlyphRanges = glyphRangesResource;
            this.keyFont = font;
            this.keyAlignment = alignment;
            this.keyAlignmentRect = alignmentRect;
            this.keyTextRect = textRect;
            // The old drawing is cleared before rebuilding, so it never outlives a key change.
            this.Drawing = null;

            // Each brush stays null when its colour has zero alpha, so fill and outline are left
            // out independently and both may be null.
            System.Windows.Media.Brush outlineBrush = null, fillBrush = null;

            // 描画する色の取得
            if ((color >> 24) != 0)
            {
                fillBrush = new System.Windows.Media.SolidColorBrush(CyteNo.TrendX.Framework.ColorType.ArgbToColor(color));
            }

            // 輪郭の色の取得
            if ((outlineColor >> 24) != 0)
            {
                outlineBrush = new System.Windows.Media.SolidColorBrush(CyteNo.TrendX.Framework.ColorType.ArgbToColor(outlineColor));
            }

            var typefaces = glyphsResource.Typefaces;
            var fallbackTypefaces = glyphsResource.FallbackTypefaces;

            // The cast to object gives a plain reference null test. A glyph resource built from
            // empty text or a failed lookup has null typefaces, which yields null glyph typefaces
            // here.
            System.Windows.Media.GlyphTypeface glyphTypeface = (object)typefaces != null ? typefaces.GlyphTypeface : null;
            System.Windows.Media.GlyphTypeface fallbackGlyphTypeface = (object)fallbackTypefaces != null ? fallbackTypefaces.GlyphTypeface : null;

            var glyphs = glyphsResource.Glyphs;

            // A null ranges resource takes the TextUtility path with null ranges; otherwise its
            // GlyphRanges are passed with the glyphs to MultilineTextUtility.
            if (glyphRangesResource == null)
            {
                this.Drawing = CyteNo.TrendX.VisualModel.Base2D.TextUtility.CreateTextDrawing(outlineBrush, fillBrush, font, glyphTypeface, fallbackGlyphTypeface, glyphs, null, alignmentRect, textRect, alignment);
            }
            else
            {
                var glyphRanges = glyphRangesResource.GlyphRanges;
                this.Drawing = CyteNo.TrendX.VisualModel.Base2D.MultilineTextUtility.CreateTextDrawing(outlineBrush, fillBrush, font, glyphTypeface, fallbackGlyphTypeface, glyphs, glyphRanges, alignmentRect, textRect, alignment);
            }
        }
    }
}
