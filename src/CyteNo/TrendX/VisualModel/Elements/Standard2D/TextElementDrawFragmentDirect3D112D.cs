/*
 * Draws a text element, a background fill and glyph runs, through a Direct3D 11 2D context. Draw
 * and the internal DrawGlyphsText both go through DrawTextCore, which fills the background first
 * and then draws the glyphs. DrawGlyphs either draws the whole text as one glyph run or, when
 * glyph ranges are supplied, splits it into rows and draws each row as its own run. The fill and
 * the glyph step both skip fully transparent colors and areas the context reports as too small,
 * and each wraps its drawing in an optional translating transform popped in a finally block.
 * DrawGlyphRun falls back to a single line when the text is too small in device units or when
 * drawing the run throws.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows.Media;
using COLOR = System.UInt32;
using ELEMENT_BRUSH = CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementBrushDirect3D112D;
using ELEMENT_PEN = CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementPenDirect3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed partial class TextElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        private readonly GlyphsElementResource glyphsResource;
        private readonly GlyphRangesElementResource glyphRangesResource;
        /// <summary>
        /// Colors are kept as 32-bit ARGB values, converted once in the constructor; the top byte
        /// is the alpha tested by the drawing steps.
        /// </summary>
        private readonly COLOR backgroundColor;
        private readonly COLOR foregroundColor;
        private readonly Font font;
        private readonly TextAlignment alignment;
        private readonly RotatedRect2D alignRect;
        private readonly RotatedRect2D textRect;
        // コンストラクタ
        public TextElementDrawFragmentDirect3D112D(GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, Color bgColor, Color fgColor, Font font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
        {
            this.glyphsResource = glyphsResource;
            this.glyphRangesResource = glyphRangesResource;
            this.backgroundColor = ColorType.ToArgb(bgColor);
            this.foregroundColor = ColorType.ToArgb(fgColor);
            this.font = font;
            this.alignment = alignment;
            this.alignRect = alignRect;
            this.textRect = textRect;
        }
        /// <summary>
        /// Without glyph ranges the text is drawn as one glyph run over the whole text rectangle
        /// instead of row by row.
        /// </summary>
        public TextElementDrawFragmentDirect3D112D(GlyphsElementResource glyphsResource, Color bgColor, Color fgColor, Font font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
            : this(glyphsResource, null, bgColor, fgColor, font, alignment, alignRect, textRect)
        {
        }
        private static void FillBackground(ElementDrawFragmentContextDirect3D112D context, COLOR color, RotatedRect2D alignRect, RotatedRect2D textRect)
        {
            // An alpha byte of zero means fully transparent, for example 0x00FFFFFF, so nothing is
            // filled.
            if((color & 0xff000000) == 0)
                return;
            // The too-small test uses the rough bounds of the alignment rectangle.
            DrawRestrictionDirect3D112D drawRestrictionDirect3D112D = context.GetDrawRestriction(alignRect.RoughBounds.Size);
            if((drawRestrictionDirect3D112D & DrawRestrictionDirect3D112D.TooSmall) == DrawRestrictionDirect3D112D.TooSmall)
                return;
            using(ELEMENT_BRUSH elementBrush = context.CreateSolidBrush(color))
            {
                Vector2 center = alignRect.Center;
                Vector2? suitableTranslation = context.GetSuitableTranslation(center);
                if(suitableTranslation.HasValue)
                {
                    // Both rectangles are moved by the offset and the transform by its negative,
                    // so the filled areas stay in place on screen; the offset is chosen from the
                    // alignment rectangle's center.
                    context.PushTransform(-suitableTranslation.Value);
                    alignRect.Origin += suitableTranslation.Value;
                    textRect.Origin += suitableTranslation.Value;
                }
                try
                {
                    // The alignment rectangle and the text rectangle are both filled with the same
                    // brush.
                    context.FillRotatedRect(elementBrush, alignRect);
                    context.FillRotatedRect(elementBrush, textRect);
                }
                finally
                {
                    if (suitableTranslation.HasValue)
                        context.PopTransform();
                }
            }
        }
        /// <summary>
        /// Stands in for text that cannot be drawn as glyphs. It draws one line in the text color,
        /// starting at the midpoint of the rectangle side along its second size vector and built
        /// from the first size vector.
        /// </summary>
        private static void DrawPlaceholderLine(ElementDrawFragmentContextDirect3D112D context, COLOR color, RotatedRect2D textRect)
        {
            using(ELEMENT_PEN elementPen = context.CreatePen(color))
            {
                Vector2 vector;
                Vector2 vector2;
                textRect.GetSizeVectors(out vector, out vector2);
                Vector2 vector3 = textRect.Origin + vector2 / 2.0;
                Vector2 to = vector;
                Line2D line = new Line2D(vector3, to);
                context.DrawLine(elementPen, line);
            }
        }
        private static void DrawGlyphRun(ElementDrawFragmentContextDirect3D112D context, GlyphsElementResource glyphsResource, COLOR color, Font font, GlyphTypeface glyphTypeface, TextAlignment alignment, TextUtility.Glyph[] glyphs, TextUtility.GlyphRange? glyphRange, RotatedRect2D alignRect, RotatedRect2D textRect)
        {
            // Text height in device units. For example, a height of 8 scaled by 0.5 gives 4, which
            // is under 5, so only the placeholder line is drawn.
            double num = textRect.Size.Y * context.SectionToDeviceScaling;
            if(num < 5.0)
            {
                TextElementDrawFragmentDirect3D112D.DrawPlaceholderLine(context, color, textRect);
                return;
            }
            try
            {
                Font.Typefaces typefaces = glyphsResource.Typefaces;
                Font.Typefaces fallbackTypefaces = glyphsResource.FallbackTypefaces;
                context.DrawGlyphRun(color, font, typefaces, fallbackTypefaces, alignment, glyphs, glyphRange, alignRect, textRect);
            }
            catch
            {
                TextElementDrawFragmentDirect3D112D.DrawPlaceholderLine(context, color, textRect);
                return;
            }
            // Decorations are drawn only after the run itself has succeeded.
            TextElementDrawFragmentDirect3D112D.DrawDecorations(context, color, font, glyphTypeface, textRect);
        }
        private static void DrawGlyphs(ElementDrawFragmentContextDirect3D112D context, GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, COLOR color, Font font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
        {
            if ((color & 0xff000000) == 0)
                return;
            Vector2 size = textRect.RoughBounds.Size;
            DrawRestrictionDirect3D112D drawRestrictionDirect3D112D = context.GetDrawRestriction(size);
            if((drawRestrictionDirect3D112D & DrawRestrictionDirect3D112D.TooSmall) == DrawRestrictionDirect3D112D.TooSmall)
                return;
            Font.Typefaces typefaces = glyphsResource.Typefaces;
            TextUtility.Glyph[] glyphs = glyphsResource.Glyphs;
            // Without glyphs there is nothing to draw, and no transform has been pushed yet.
            if (glyphs == null)
                return;
            IList<TextUtility.GlyphRange> glyphRanges = null;
            if (glyphRangesResource != null)
            {
                glyphRanges = glyphRangesResource.GlyphRanges;
                // When a range resource is given but holds no ranges, nothing is drawn; the text
                // does not fall back to a single run.
                if (glyphRanges == null)
                    return;
            }
            Vector2 center = textRect.Center;
            // Unlike the background fill, the offset here is chosen from the text rectangle's
            // center.
            Vector2? suitableTranslation = context.GetSuitableTranslation(center);
            if(suitableTranslation.HasValue)
            {
                context.PushTransform(-suitableTranslation.Value);
                alignRect.Origin += suitableTranslation.Value;
                textRect.Origin += suitableTranslation.Value;
            }
            try
            {
                // A missing typeface set gives a null glyph typeface, which is passed on to the
                // decoration step.
                GlyphTypeface glyphTypeface = (typefaces == null) ? null : typefaces.GlyphTypeface;
                if(glyphRanges == null)
                {
                    TextElementDrawFragmentDirect3D112D.DrawGlyphRun(context, glyphsResource, color, font, glyphTypeface, alignment, glyphs, null, alignRect, textRect);
                    return;
                }
                // Rows are computed from the already translated text rectangle. Each row carries
                // its own glyph range, alignment rectangle and text rectangle, so the height check
                // in DrawGlyphRun is made row by row.
                using(IEnumerator<MultilineTextUtility.RowSource> enumerator = MultilineTextUtility.GetRowsSource(font, glyphs, glyphRanges, textRect, alignment).GetEnumerator())
                {
                    while(enumerator.MoveNext())
                    {
                        MultilineTextUtility.RowSource current = enumerator.Current;
                        TextElementDrawFragmentDirect3D112D.DrawGlyphRun(context, glyphsResource, color, font, glyphTypeface, alignment, glyphs, new TextUtility.GlyphRange?(current.GlyphRange), current.AlignmentRect, current.TextRect);
                    }
                }
            }
            finally
            {
                // The transform is popped only if it was pushed, which also holds when row
                // enumeration throws.
                if(suitableTranslation.HasValue)
                    context.PopTransform();
            }
        }
        private static void DrawTextCore(ElementDrawFragmentContextDirect3D112D context, GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, COLOR bgColor, COLOR fgColor, Font font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
        {
            // The background is filled before the glyphs so the text is drawn over it.
            TextElementDrawFragmentDirect3D112D.FillBackground(context, bgColor, alignRect, textRect);
            TextElementDrawFragmentDirect3D112D.DrawGlyphs(context, glyphsResource, glyphRangesResource, fgColor, font, alignment, alignRect, textRect);
        }
        /// <summary>
        /// Entry for callers that already hold ARGB colors and have no glyph ranges; the text is
        /// drawn as a single run.
        /// </summary>
        internal static void DrawGlyphsText(ElementDrawFragmentContextDirect3D112D context, GlyphsElementResource glyphsResource, COLOR bgColor, COLOR fgColor, Font font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
        {
            TextElementDrawFragmentDirect3D112D.DrawTextCore(context, glyphsResource, null, bgColor, fgColor, font, alignment, alignRect, textRect);
        }
        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            TextElementDrawFragmentDirect3D112D.DrawTextCore(context, this.glyphsResource, this.glyphRangesResource, this.backgroundColor, this.foregroundColor, this.font, this.alignment, this.alignRect, this.textRect);
        }
    }
}
