/*
 * Holds the result of looking up glyphs for one font and string: the primary typefaces, the
 * fallback typefaces and the glyph array. These are fetched in the constructor through
 * TextUtility.GetGlyphs and then exposed read-only within the assembly. The text drawing resource
 * reads all three when it builds its drawing.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using System.Diagnostics.CodeAnalysis;
    using CyteNo.TrendX.VisualModel.Base2D;

    /// <summary>グリフ2D要素のリソースです。</summary>
    public sealed class GlyphsElementResource
    {
        private readonly CyteNo.TrendX.VisualModel.Base2D.Font.Typefaces typefaces;
        private readonly CyteNo.TrendX.VisualModel.Base2D.Font.Typefaces fallbackTypefaces;
        private readonly CyteNo.TrendX.VisualModel.Base2D.TextUtility.Glyph[] glyphs;

        /// <summary>書体セットを用いた値を初期化します。</summary>
        /// <param name="font">フォント。</param>
        /// <param name="text">文字列。</param>
        public GlyphsElementResource(CyteNo.TrendX.VisualModel.Base2D.Font font, string text)
        {
            // For a null or empty string the lookup is skipped, so all three properties stay null.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // グリフの取得
            Font.Typefaces foundTypefaces;
            Font.Typefaces foundFallbackTypefaces;
            TextUtility.Glyph[] foundGlyphs;
            // When GetGlyphs returns false, its out values are discarded and the fields again stay
            // null. The fields are set only after a successful lookup.
            if (!TextUtility.GetGlyphs(font, text, out foundTypefaces, out foundFallbackTypefaces, out foundGlyphs))
            {
                return;
            }

            // オブジェクトのフィールドに格納
            this.typefaces = foundTypefaces;
            this.fallbackTypefaces = foundFallbackTypefaces;
            this.glyphs = foundGlyphs;
        }

        internal CyteNo.TrendX.VisualModel.Base2D.Font.Typefaces Typefaces
        {
            get
            {
                return this.typefaces;
            }
        }

        internal CyteNo.TrendX.VisualModel.Base2D.Font.Typefaces FallbackTypefaces
        {
            get
            {
                return this.fallbackTypefaces;
            }
        }

        internal CyteNo.TrendX.VisualModel.Base2D.TextUtility.Glyph[] Glyphs
        {
            get
            {
                return this.glyphs;
            }
        }
    }
}
