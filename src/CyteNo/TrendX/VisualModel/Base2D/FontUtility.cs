/*
 * Measures single-line text from a font: the height of one line, and the width or width-and-height
 * of a glyph sequence or a range of it. Italic fonts give every glyph the same square cell, which
 * is the font size enlarged by the stretch only when the stretch exceeds 1. Other fonts sum each
 * glyph's em advance width and scale the sum by size times stretch. In both cases the font's
 * spacing is added once per gap between glyphs. TextUtility's measuring methods forward here, and
 * TextUtility.GetGlyphs slices the range for the non-italic path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using static CyteNo.TrendX.VisualModel.Base2D.TextUtility;
using System.Globalization;
using NumberStyles = System.Globalization.NumberStyles;
using FontStyles = CyteNo.TrendX.VisualModel.Base2D.FontStyle;
using System.Collections;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// フォントで描画されるテキストの寸法を求める機能を表します。
    /// </summary>
    internal static class FontUtility
    {
        #region フォント

        /// <summary>
        /// 指定フォント 1 行分の高さを  <see cref="Double"/>  型の値で返します。
        /// </summary>
        /// <param name="font">指定フォント。</param>
        /// <returns>1 行分の高さ。</returns>
        public static double GetHeight(Font font)
        {
            // Italic height can grow with the stretch, but non-italic height is always the plain
            // size, whatever the stretch.
            if (font.Style.HasFlag(FontStyles.Italic))
            {
                return GetOperativeHeightOfItalicFont(font);
            }

            return GetOperativeHeightOfNormalFont(font);
        }

        /// <summary>
        /// 指定フォント指定範囲の文字列の形状のサイズを  <see cref="Double"/>  型の値で返します。
        /// </summary>
        /// <param name="font">指定フォント。</param>
        /// <param name="glyphs">指定文字列。</param>
        /// <param name="range">指定範囲。</param>
        /// <returns>文字列の形状のサイズ。</returns>
        public static Vector2 GetSize(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            Vector2 result;
            if (font.Style.HasFlag(FontStyles.Italic))
            {
                result = GetOperativeSizeOfItalicFont(font, glyphs, range);
            }
            else
            {
                result = GetOperativeSizeOfNormalFont(font, glyphs, range);
            }

            // 文字間隔
            if (font.Spacing != 0)
            {
                // The spacing goes between glyphs, so n glyphs get n - 1 gaps. With Spacing 2 and
                // 3 glyphs, 4 is added; with 0 or 1 glyph nothing is added.
                var count = GetCount(glyphs, range);
                if (count >= 2)
                {
                    // Only X changes. Spacing never affects the height.
                    result.X = result.X + font.Spacing * (count - 1);
                }
            }

            return result;
        }

        /// <summary>
        /// 指定フォント指定範囲の文字列の形状の幅を <see cref="Double"/>  型の値で返します。
        /// </summary>
        /// <param name="font">指定フォント。</param>
        /// <param name="glyphs">指定文字列。</param>
        /// <param name="range">指定範囲。</param>
        /// <returns>文字列の形状の幅。</returns>
        public static double GetWidth(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            double result;
            if (font.Style.HasFlag(FontStyles.Italic))
            {
                result = GetOperativeWidthOfItalicFont(font, glyphs, range);
            }
            else
            {
                result = GetOperativeWidthOfNormalFont(font, glyphs, range);
            }

            // 文字間隔
            if (font.Spacing != 0)
            {
                var count = GetCount(glyphs, range);
                if (count >= 2)
                {
                    result += font.Spacing * (count - 1);
                }
            }

            return result;
        }

        /// <summary>
        /// When a range is given, its Count is returned directly, without looking at the glyphs.
        /// Otherwise the sequence is enumerated in full.
        /// </summary>
        private static int GetCount(IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            if (range.HasValue)
            {
                return range.Value.Count;
            }

            return Enumerable.Count(glyphs);
        }

        private static double GetOperativeHeightOfNormalFont(Font font)
        {
            return font.Size;
        }

        private static double GetOperativeHeightOfItalicFont(Font font)
        {
            // A stretch of 1 or less leaves the size as it is. Size 10 with stretch 1.5 gives 15,
            // and with stretch 0.5 gives 10.
            var result = font.Size;
            var stretch = font.ActualStretch;
            if (stretch > 1.0)
            {
                result *= stretch;
            }

            return result;
        }

        private static Vector2 GetOperativeSizeOfItalicFont(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            // Every italic glyph counts as one cell of this width, whatever its own advance. Size
            // 10, stretch 1.5 and 3 glyphs give (45, 15) before spacing.
            var width = font.Size;
            var stretch = font.ActualStretch;
            if (stretch > 1.0)
            {
                width *= stretch;
            }

            int count;
            if (range.HasValue)
            {
                count = range.Value.Count;
            }
            else
            {
                count = Enumerable.Count(glyphs);
            }

            // The height is the enlarged cell width, not font.Size. This keeps the result in line
            // with GetOperativeHeightOfItalicFont.
            return new Vector2(width * count, width);
        }

        private static Vector2 GetOperativeSizeOfNormalFont(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            // The sequence is narrowed to the range here, so Sum only sees the glyphs in it.
            glyphs = TextUtility.GetGlyphs(glyphs, range);

            // 幅
            var width = Enumerable.Sum(glyphs, glyph => glyph.Width);

            // Glyph widths are in em. For example, widths 0.5, 0.6 and 0.5 at size 10 and stretch
            // 1.5 give 1.6 × 15 = 24. Unlike the italic path, a stretch below 1 narrows the text
            // here.
            width *= font.Size * font.ActualStretch;

            return new Vector2(width, font.Size);
        }

        private static double GetOperativeWidthOfItalicFont(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            double result = font.Size;
            var stretch = font.ActualStretch;
            if (stretch > 1.0)
            {
                result *= stretch;
            }

            int count;
            if (range.HasValue)
            {
                count = range.Value.Count;
            }
            else
            {
                count = Enumerable.Count(glyphs);
            }
            
            // This matches the X of GetOperativeSizeOfItalicFont, so GetWidth and GetSize agree
            // for italic fonts.
            result *= count;

            return result;
        }

        private static double GetOperativeWidthOfNormalFont(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
        {
            glyphs = TextUtility.GetGlyphs(glyphs, range);

            // 幅
            var width = Enumerable.Sum(glyphs, glyph => glyph.Width);

            // This is the same formula as GetOperativeSizeOfNormalFont, so the width returned here
            // equals that method's X.
            width *= font.Size * font.ActualStretch;

            return width;
        }
        #endregion
    }
}
