/*
 * Draws a text element with Direct2D: an optional filled background first, then the glyph runs,
 * then underline and strikethrough on top. Draw turns the stored colours into solid brushes and a
 * FontFaceCache, passes them down through the two CalculateCombinedGlyphs overloads, and releases
 * them in a finally block. The background fills the two rectangles either directly or as one
 * rotated union. The glyph path may push a translation, may split the text into rows, and for each
 * row pushes a glyph-run transform and draws four passes filtered by glyph type. When the text is
 * too small on the device, or glyph drawing throws, a solid bar is drawn in place of the glyphs.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.VisualModel.Base2D;
    using static CyteNo.TrendX.VisualModel.Base2D.TextUtility;
    using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Color = System.Windows.Media.Color;
    using GlyphTypeface = System.Windows.Media.GlyphTypeface;
    using FontFace = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontFace;
    using FontWeight = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight;
    using FontStretch = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch;
    using FontStyle = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle;
    using GlyphRun = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.GlyphRun;
    using GlyphOffset = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.GlyphOffset;
    using Direct2DPoint2F = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F;
    using Direct2DRectangleGeometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RectangleGeometry;
    using Direct2DGeometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    using Direct2DGeometryGroup = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.GeometryGroup;
    using Direct2DBrush = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Brush;
    using Direct2DSolidColorBrush = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SolidColorBrush;
    using Direct2DTransformedGeometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.TransformedGeometry;
    using Direct2DRectF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RectF;
    using Direct2DMatrix3x2F = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F;
    using Direct2DFactory = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory;
    using Direct2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
    using Converter = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter;
    using ColorConvert = Framework.ColorType;
    using System.ComponentModel;

    public sealed class TextElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        /// <summary>
        /// Supplies the glyph array plus the primary and fallback typefaces that
        /// FontFaceCache.Initialize turns into font faces.
        /// </summary>
        readonly GlyphsElementResource glyphs;
        /// <summary>
        /// Null selects the single-line path; a non-null resource makes CalculateCombinedGlyphs lay
        /// the glyphs out in rows.
        /// </summary>
        readonly GlyphRangesElementResource glyphRanges;
        /// <summary>
        /// Packed ARGB value; Draw tests its top byte to decide whether a background brush is
        /// created at all.
        /// </summary>
        readonly uint bgColor;
        readonly uint fgColor;
        readonly Font font;
        readonly TextAlignment alignment;
        /// <summary>
        /// Passed to the drawing code as rect, so it decides the background shape and the
        /// translation used by the background path.
        /// </summary>
        readonly RotatedRect2D alignRect;
        /// <summary>
        /// Passed to the drawing code as alignRect; the glyph size check, the row layout and the
        /// underline and strikethrough are all computed from it.
        /// </summary>
        readonly RotatedRect2D textRect;

        public TextElementDrawFragmentDirect2D1(
            GlyphsElementResource glyphsResource,
            GlyphRangesElementResource glyphRangesResource,
            Color bgColor,
            Color fgColor,
            Font font,
            TextAlignment alignment,
            RotatedRect2D alignRect,
            RotatedRect2D textRect
            )
        {
            this.glyphs = glyphsResource;
            this.glyphRanges = glyphRangesResource;
            // Colours are packed once here, so each Draw call only masks an integer instead of
            // converting a Color.
            this.bgColor = ColorConvert.ToArgb(bgColor);
            this.fgColor = ColorConvert.ToArgb(fgColor);
            this.font = font;
            this.alignment = alignment;
            this.alignRect = alignRect;
            this.textRect = textRect;
        }

        /// <summary>
        /// Single-line variant: passes null glyph ranges, so all glyphs are drawn by one
        /// CalculateGlyphs call instead of being split into rows.
        /// </summary>
        public TextElementDrawFragmentDirect2D1(
            GlyphsElementResource glyphsResource,
            Color bgColor,
            Color fgColor,
            Font font,
            TextAlignment alignment,
            RotatedRect2D alignRect,
            RotatedRect2D textRect
            )
            :
            this(
                glyphsResource,
                null,
                bgColor,
                fgColor,
                font,
                alignment,
                alignRect,
                textRect
            )
        { }

        /// <remarks>
        /// このメソッドは=削除予定=です。<br/>
        /// --<br/>
        /// This method will be removed.<br/>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete(
            "TextElementDrawFragmentDirect2D1(GlyphsElementResource,WinColor,WinColor,TxFont,TxTextAlignment,RotatedRect2D,RotatedRect2D)"
        )]
        public TextElementDrawFragmentDirect2D1(
            Color bgColor,
            Color fgColor,
            Font font,
            String text,
            TextAlignment alignment,
            RotatedRect2D alignRect,
            RotatedRect2D textRect
            )
            :
            this(
                new GlyphsElementResource(font, text),
                bgColor,
                fgColor,
                font,
                alignment,
                alignRect,
                textRect
            )
        { }

        /// <summary>
        /// Background for unrotated text: fills the rectangle returned by GetRect for each input
        /// with the same brush, in two separate calls; CalculateCombinedGeometry calls this only
        /// when rect.Angle is exactly 0.
        /// </summary>
        static void CalculateCombinedRectGeometry(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush backgroundBrush,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            #region Body
            {
                var aRoughRect = Converter.ToDirect2D(rect.GetRect());
                var aRoughAlignRect = Converter.ToDirect2D(alignRect.GetRect());
                var r = context.D2dRenderTarget;
                r.FillRectangle(aRoughRect, backgroundBrush);
                r.FillRectangle(aRoughAlignRect, backgroundBrush);
            }
            #endregion
        }

        /// <summary>
        /// Background for rotated text: both rectangles are created as axis-aligned geometries and
        /// grouped. The group is then rotated about rect.Origin by rect.Angle converted to degrees,
        /// the unit Matrix3x2F.Rotation takes, and filled in a single call.
        /// </summary>
        static void CalculateCombinedTransformedGeometry(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush backgroundBrush,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            #region Body
            {
                var aPivot = Converter.ToDirect2D(rect.Origin);
                var aAngle = (float)AngleType.ToDegree(rect.Angle);
                alignRect.Origin.RotateAt(
                    -rect.Angle,
                    rect.Origin
                );
                var aRect = Converter.ToDirect2D(rect.GetRect());
                var aAlignRect = Converter.ToDirect2D(alignRect.GetRect());
                var aTransformation = Direct2DMatrix3x2F.Rotation(
                    aAngle,
                    aPivot
                );
                var f = context.D2dFactory;
                var r = context.D2dRenderTarget;
                var aGeometry = default(Direct2DRectangleGeometry);
                var aAlignGeometry = default(Direct2DRectangleGeometry);
                var aGeometryGroup = default(Direct2DGeometryGroup);
                var aTransformedGeometry = default(Direct2DTransformedGeometry);
                try
                {
                    aGeometry = f.CreateRectangleGeometry(aRect);
                    aAlignGeometry = f.CreateRectangleGeometry(aAlignRect);
                    var aGeometries = new Direct2DRectangleGeometry[]
                    {
                        aGeometry,
                        aAlignGeometry
                    };
                    // Winding fill mode counts the area where the two rectangles overlap as inside
                    // the union; with alternate mode that overlap would be left unfilled.
                    aGeometryGroup = f.CreateGeometryGroup(
                        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FillMode.Winding,
                        aGeometries
                    );
                    aTransformedGeometry = f.CreateTransformedGeometry(
                        aGeometryGroup,
                        aTransformation
                    );
                    r.FillGeometry(aTransformedGeometry, backgroundBrush);
                }
                finally
                {
                    // Each geometry is disposed only if it was created, so a failure partway
                    // through creation still releases the objects that already exist.
                    if (aGeometry != null) { aGeometry.Dispose(); }
                    if (aAlignGeometry != null) { aAlignGeometry.Dispose(); }
                    if (aGeometryGroup != null) { aGeometryGroup.Dispose(); }
                    if (aTransformedGeometry != null) { aTransformedGeometry.Dispose(); }
                }
            }
            #endregion
        }

        /// <summary>
        /// Fills the background under the text. It returns without drawing when there is no brush
        /// (the background alpha was zero) or when the context reports RotateDisable for the size
        /// of rect's rough bounds. Otherwise it picks the unrotated or rotated fill.
        /// </summary>
        static void CalculateCombinedGeometry(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush backgroundBrush,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            var aRestriction = default(DrawRestrictionDirect2D1);
            var aCenter = default(Vector2?);
            if (backgroundBrush == null) { return; }
            var aSize = rect.RoughBounds.Size;
            aRestriction = context.GetDrawRestriction(aSize);
            if ((aRestriction & DrawRestrictionDirect2D1.RotateDisable) != 0) { return; }
            var aVector = rect.Center;
            // When the context supplies a translation for rect's centre, the negated vector is
            // pushed as a transform and both origins are moved by the positive vector. The
            // geometry is therefore built from shifted coordinates, and the pushed transform
            // offsets the shift.
            aCenter = context.GetSuitableTranslation(aVector);
            if (aCenter.HasValue)
            {
                context.PushTransform(-aCenter.Value);
                rect.Origin += aCenter.Value;
                alignRect.Origin += aCenter.Value;
            }
            try
            {
                // Exact comparison: any nonzero angle, however small, takes the geometry-group
                // path.
                if (rect.Angle == 0)
                {
                    CalculateCombinedRectGeometry(
                        context,
                        backgroundBrush,
                        rect,
                        alignRect
                    );
                }
                else
                {
                    CalculateCombinedTransformedGeometry(
                        context,
                        backgroundBrush,
                        rect,
                        alignRect
                    );
                }
            }
            finally
            {
                // Pops only when a push happened, and does it in finally so the context's
                // transform stack stays balanced even if a fill throws.
                if (aCenter.HasValue)
                {
                    context.PopTransform();
                }
            }
        }

        /// <summary>
        /// Draws one glyph run for a single combination of glyph-type flags. GetGlyphRunSource
        /// selects the matching glyphs and returns null when there are none, which skips the pass.
        /// Sideways sets IsSideways on the run, and Mirrored switches to the alternative face,
        /// which Initialize built from the fallback typefaces.
        /// </summary>
        static void CalculateGlyphsInternal(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush foregroundBrush,
            FontFaceCache font,
            Font f,
            TextAlignment alignment,
            Glyph[] glyphs,
            GlyphRange? glyphRange,
            RotatedRect2D rect,
            GlyphType allowedGlyphTypes
            )
        {
            var aSource = TextUtility.GetGlyphRunSource(
                f,
                glyphs,
                glyphRange,
                rect,
                alignment,
                allowedGlyphTypes,
                false
            );
            if (aSource == null) { return; }
            var aIsSideways = (allowedGlyphTypes & GlyphType.Sideways) != 0;
            var aFontEmSize = (float)f.Size;
            var aFontFace = default(FontFace);
            if ((allowedGlyphTypes & GlyphType.Mirrored) != 0)
            {
                aFontFace = font.AlternativeFontFace;
            }
            else
            {
                aFontFace = font.FontFace;
            }
            // Advances and offsets are converted from double to float lazily through LINQ; a null
            // Offsets leaves GlyphOffsets null.
            var aAdvances = aSource.Widths.Select(width => (float)width);
            var aOffsetsEnum = aSource.Offsets?
                .Select(offset => new GlyphOffset((float)offset.X, (float)offset.Y));
            var aGlyphRun = new GlyphRun
            {
                FontFace = aFontFace,
                FontEmSize = aFontEmSize,
                GlyphIndexes = aSource.Indices,
                GlyphAdvances = aAdvances,
                GlyphOffsets = aOffsetsEnum,
                IsSideways = aIsSideways
            };
            // The run origin comes from the glyph source and is interpreted under the transform
            // CalculateGlyphs pushed from the font and alignRect.
            var aPoint = Converter.ToDirect2D((Vector2)aSource.Origin);
            var r = context.D2dRenderTarget;
            r.DrawGlyphRun(aPoint, aGlyphRun, foregroundBrush);
        }

        static void DrawMockGlyphs(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush foregroundBrush,
            RotatedRect2D rect
            )
        {
            var aPadding = Math.Max(
                rect.Size.Y / 2,
                1 * context.DeviceToSectionScaling
            );
            rect.GetSizeVectors(out var aXSizeVector, out var aYSizeVector);
            var aCenter = rect.Origin + aYSizeVector / 2;
            var aDirection = aXSizeVector;
            var aRectLine = new Line2D(aCenter, aDirection);
            var r = context.D2dRenderTarget;
            var aStart = Converter.ToDirect2D(aRectLine.Start);
            var aEnd = Converter.ToDirect2D(aRectLine.End);
            r.DrawLine(aStart, aEnd, foregroundBrush, (float)aPadding);
        }

        /// <summary>
        /// Draws underline and strikethrough from geometry that TextUtility.GetLinesSource derives
        /// from the font, typeface and rectangle. Nothing is drawn when it returns null, and each
        /// line is drawn only when its flag is set, with its own thickness.
        /// </summary>
        static void CalculateLines(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush foregroundBrush,
            Font font,
            GlyphTypeface glyphTypeface,
            RotatedRect2D rect
            )
        {
            var aSource = TextUtility.GetLinesSource(
                font,
                glyphTypeface,
                rect
            );
            if (aSource == null) { return; }
            #region Underline
            if (aSource.UnderlineIsEnabled)
            {
                var aStart = Converter.ToDirect2D(aSource.UnderlineLine.Start);
                var aEnd = Converter.ToDirect2D(aSource.UnderlineLine.End);
                var aThickness = (float)aSource.UnderlineThickness;
                var r = context.D2dRenderTarget;
                r.DrawLine(aStart, aEnd, foregroundBrush, aThickness);
            }
            #endregion
            #region Strikethrough
            if (aSource.StrikethroughIsEnabled)
            {
                var aStart = Converter.ToDirect2D(aSource.StrikethroughLine.Start);
                var aEnd = Converter.ToDirect2D(aSource.StrikethroughLine.End);
                var aThickness = (float)aSource.StrikethroughThickness;
                var r = context.D2dRenderTarget;
                r.DrawLine(aStart, aEnd, foregroundBrush, aThickness);
            }
            #endregion
        }

        /// <summary>
        /// Draws one line of glyphs, or the bar that stands in for them, and then its decoration
        /// lines. It is called once for single-line text and once per row for multiline text.
        /// </summary>
        static void CalculateGlyphs(
            ElementDrawFragmentContextDirect2D1 context,
            Direct2DBrush foregroundBrush,
            FontFaceCache calculatedFont,
            Font font,
            GlyphTypeface glyphTypeface,
            TextAlignment alignment,
            Glyph[] glyphs,
            GlyphRange? glyphRange,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            // This is the height of alignRect in device units; below 2 the bar replaces the glyphs
            // and no font-face work happens. For example, a height of 10 with
            // SectionToDeviceScaling 0.15 gives 1.5, so the bar is drawn.
            var aSizeToScaling = alignRect.Size.Y * context.SectionToDeviceScaling;
            const double cMinSizeToScaling = 2;
            if (aSizeToScaling < cMinSizeToScaling)
            {
                DrawMockGlyphs(
                    context,
                    foregroundBrush,
                    alignRect
                );
                return;
            }
            try
            {
                // One transform, derived from the font and alignRect, is pushed for all four
                // passes and popped in the inner finally before the outer catch runs.
                var aTransformation = TextUtility.GetGlyphRunTransform(
                    font,
                    alignRect,
                    false
                );
                context.PushTransform(aTransformation);
                try
                {
                    #region Transform
                    {
                        // The four passes cover every combination of Sideways and Mirrored; each
                        // pass hands its flags to GetGlyphRunSource, which selects the glyphs for
                        // that combination.
                        var aTransforms = new[]
                        {
                            GlyphType.None,
                            GlyphType.Sideways,
                            GlyphType.Mirrored,
                            GlyphType.Sideways | GlyphType.Mirrored
                        };
                        foreach (var aTransform in aTransforms)
                        {
                            CalculateGlyphsInternal(
                                context,
                                foregroundBrush,
                                calculatedFont,
                                font,
                                alignment,
                                glyphs,
                                glyphRange,
                                rect,
                                aTransform
                            );
                        }
                    }
                    #endregion
                }
                finally
                {
                    context.PopTransform();
                }
            }
            catch
            {
                // Any exception from building the transform or drawing the runs falls back to the
                // bar and returns, so the decoration lines are skipped in that case.
                DrawMockGlyphs(
                    context,
                    foregroundBrush,
                    alignRect
                );
                return;
            }
            // Underline and strikethrough are drawn only after every pass has succeeded, outside
            // the glyph-run transform, from alignRect.
            CalculateLines(
                context,
                foregroundBrush,
                font,
                glyphTypeface,
                alignRect
            );
        }

        /// <summary>
        /// Glyph stage. It returns early when there is no font cache (Create found the size tiny),
        /// when RotateDisable applies to alignRect's rough size, when the resource has no glyphs,
        /// or when a ranges resource exists but its list is null. A null ranges resource is
        /// different: it means single-line text.
        /// </summary>
        static void CalculateCombinedGlyphs(
            ElementDrawFragmentContextDirect2D1 context,
            GlyphsElementResource glyphs,
            GlyphRangesElementResource glyphRanges,
            Direct2DBrush foregroundBrush,
            FontFaceCache font,
            TextAlignment alignment,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            if (font == null) { return; }
            var aSize = alignRect.RoughBounds.Size;
            var aRestriction = context.GetDrawRestriction(aSize);
            if ((aRestriction & DrawRestrictionDirect2D1.RotateDisable) != 0) { return; }
            var aGlyphs = glyphs.Glyphs;
            if (aGlyphs == null) { return; }
            var aGlyphRanges = default(IList<GlyphRange>);
            if (glyphRanges != null)
            {
                aGlyphRanges = glyphRanges.GlyphRanges;
                if (aGlyphRanges == null) { return; }
            }
            var aTypefaces = glyphs.Typefaces;
            var aFallbackTypefaces = glyphs.FallbackTypefaces;
            // Font faces are created here on every call, from the resource's typefaces; Draw's
            // finally disposes them through Release.
            font.Initialize(aTypefaces, aFallbackTypefaces);
            var aVector = alignRect.Center;
            var aCenter = context.GetSuitableTranslation(aVector);
            if (aCenter.HasValue)
            {
                context.PushTransform(-aCenter.Value);
                rect.Origin += aCenter.Value;
                alignRect.Origin += aCenter.Value;
            }
            try
            {
                var aFont = font.SourceFont;
                var aGlyphTypeface = default(GlyphTypeface);
                // Typefaces may be null, in which case a null GlyphTypeface reaches
                // GetLinesSource.
                if (aTypefaces != null)
                {
                    aGlyphTypeface = aTypefaces.GlyphTypeface;
                }
                if (aGlyphRanges == null)
                {
                    CalculateGlyphs(
                        context,
                        foregroundBrush,
                        font,
                        aFont,
                        aGlyphTypeface,
                        alignment,
                        aGlyphs,
                        null,
                        rect,
                        alignRect
                    );
                }
                else
                {
                    // MultilineTextUtility splits the glyphs into rows, each with its own glyph
                    // range and rectangles. A row's AlignmentRect is passed as rect and its
                    // TextRect as alignRect, so the size check and the lines use the row's
                    // TextRect.
                    var aRows = MultilineTextUtility.GetRowsSource(
                        aFont,
                        aGlyphs,
                        aGlyphRanges,
                        alignRect,
                        alignment
                    );
                    foreach (var aRow in aRows)
                    {
                        CalculateGlyphs(
                            context,
                            foregroundBrush,
                            font,
                            aFont,
                            aGlyphTypeface,
                            alignment,
                            aGlyphs,
                            aRow.GlyphRange,
                            aRow.AlignmentRect,
                            aRow.TextRect
                        );
                    }
                }
            }
            finally
            {
                if (aCenter.HasValue)
                {
                    context.PopTransform();
                }
            }
        }

        /// <summary>
        /// Draws the background before the glyphs so that the text ends up on top; both stages
        /// receive the same rect and alignRect.
        /// </summary>
        static void CalculateCombinedGlyphs(
            ElementDrawFragmentContextDirect2D1 context,
            GlyphsElementResource glyphs,
            GlyphRangesElementResource glyphRanges,
            Direct2DBrush backgroundBrush,
            Direct2DBrush foregroundBrush,
            FontFaceCache font,
            TextAlignment alignment,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            #region Common
            {
                CalculateCombinedGeometry(
                    context,
                    backgroundBrush,
                    rect,
                    alignRect
                );
                CalculateCombinedGlyphs(
                    context,
                    glyphs,
                    glyphRanges,
                    foregroundBrush,
                    font,
                    alignment,
                    rect,
                    alignRect
                );
            }
            #endregion
        }

        /// <summary>
        /// Entry point for single-line text with brushes and a font cache that the caller supplies;
        /// they are not disposed here, and glyph ranges are always null.
        /// </summary>
        internal static void DrawTextContent(
            ElementDrawFragmentContextDirect2D1 context,
            GlyphsElementResource glyphs,
            Direct2DBrush backgroundBrush,
            Direct2DBrush foregroundBrush,
            FontFaceCache font,
            TextAlignment alignment,
            RotatedRect2D rect,
            RotatedRect2D alignRect
            )
        {
            #region Common
            {
                CalculateCombinedGlyphs(
                    context,
                    glyphs,
                    null,
                    backgroundBrush,
                    foregroundBrush,
                    font,
                    alignment,
                    rect,
                    alignRect
                );
            }
            #endregion
        }

        /// <summary>
        /// The brush wrappers and the font cache are created inside the try block, so the finally
        /// block releases whatever was created before any failure.
        /// </summary>
        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            var f = context.RenderTargetContext;
            var aForegroundBrush = default(SolidColorBrushValue);
            var aBackgroundBrush = default(SolidColorBrushValue);
            var aFont = default(FontFaceCache);
            try
            {
                var aForeground = default(Direct2DSolidColorBrush);
                var aBackground = default(Direct2DSolidColorBrush);
                // The top byte of the packed ARGB value is alpha. A fully transparent colour such
                // as 0x00FFFFFF gets no brush, and the resulting null background brush makes
                // CalculateCombinedGeometry skip the fill.
                if ((this.bgColor & 0xFF000000) != 0)
                {
                    aBackgroundBrush = f.CreateSolidColorBrush(this.bgColor);
                }
                if ((this.fgColor & 0xFF000000) != 0)
                {
                    aForegroundBrush = f.CreateSolidColorBrush(this.fgColor);
                }
                // Create returns null for a tiny font size; CalculateCombinedGlyphs then skips the
                // glyphs, but the background is still filled.
                aFont = FontFaceCache.Create(context, this.font);
                if (aBackgroundBrush != null)
                {
                    aBackground = aBackgroundBrush.Value;
                }
                if (aForegroundBrush != null)
                {
                    aForeground = aForegroundBrush.Value;
                }
                // this.alignRect is passed as rect and this.textRect as alignRect, matching the
                // parameter order of the helpers.
                CalculateCombinedGlyphs(
                    context,
                    this.glyphs,
                    this.glyphRanges,
                    aBackground,
                    aForeground,
                    aFont,
                    this.alignment,
                    this.alignRect,
                    this.textRect
                );
            }
            finally
            {
                if (aFont != null)
                {
                    aFont.Release();
                }
                if (aBackgroundBrush != null)
                {
                    aBackgroundBrush.Dispose();
                }
                if (aForegroundBrush != null)
                {
                    aForegroundBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Holds the DirectWrite font faces for one Font during one draw. The order of use is
        /// Create, then Initialize with the typefaces, then FontFace or AlternativeFontFace while
        /// drawing, then Release. Each face is null until Initialize runs, and stays null when its
        /// typeface is null.
        /// </summary>
        internal sealed class FontFaceCache
        {
            public readonly ElementDrawFragmentContextDirect2D1 RenderContext;
            public readonly Font SourceFont;
            FontFaceValue fontFace;
            FontFaceValue alternativeFontFace;

            FontFaceCache(
                ElementDrawFragmentContextDirect2D1 context,
                Font font
                )
            {
                this.RenderContext = context;
                this.SourceFont = font;
            }

            public static FontFaceCache Create(
                ElementDrawFragmentContextDirect2D1 context,
                Font font
                )
            {
                // Returns null when RealType.IsTiny reports the size, so callers must handle a
                // missing cache.
                if (RealType.IsTiny(font.Size))
                {
                    return null;
                }
                return new FontFaceCache(
                    context,
                    font
                );
            }

            public FontFace FontFace
            {
                get { return this.fontFace.Value; }
            }

            public FontFace AlternativeFontFace
            {
                get { return this.alternativeFontFace.Value; }
            }

            /// <summary>
            /// Builds a font face from the typeface's family name and the Bold and Italic flags of
            /// SourceFont; stretch is always Normal. Returns null for a null typeface, which makes
            /// the matching property read fail.
            /// </summary>
            private FontFaceValue GetFontFace(
                Font.Typefaces typeface
                )
            {
                var aFamilyName = default(String);
                if (typeface == null)
                {
                    return null;
                }
                // First takes whichever family name the family enumerates first; when there are
                // names for several cultures, only that one is used.
                var aLoc = typeface
                    .Typeface
                    .FontFamily
                    .FamilyNames
                    .First();
                aFamilyName = aLoc.Value;
                var aWeight = default(FontWeight);
                if ((this.SourceFont.Style & Base2D.FontStyle.Bold) != 0)
                {
                    aWeight = FontWeight.Bold;
                }
                else
                {
                    aWeight = FontWeight.Normal;
                }
                var aStretch = FontStretch.Normal;
                var aStyle = default(FontStyle);
                if ((this.SourceFont.Style & Base2D.FontStyle.Italic) != 0)
                {
                    aStyle = FontStyle.Italic;
                }
                else
                {
                    aStyle = FontStyle.Normal;
                }
                var r = this.RenderContext.RenderContext;
                return r.CreateFontFace(
                    aFamilyName,
                    aWeight,
                    aStretch,
                    aStyle
                );
            }

            /// <summary>
            /// Called on every draw by CalculateCombinedGlyphs; the primary face backs unmirrored
            /// passes and the alternative face backs mirrored ones.
            /// </summary>
            public void Initialize(
                Font.Typefaces typeface,
                Font.Typefaces alternativeTypeface
                )
            {
                this.fontFace =
                    this.GetFontFace(typeface);
                this.alternativeFontFace =
                    this.GetFontFace(alternativeTypeface);
            }

            /// <summary>
            /// Disposes each face that was created; Draw calls this in its finally block, after the
            /// drawing is done.
            /// </summary>
            public void Release()
            {
                if (this.fontFace != null)
                {
                    this.fontFace.Dispose();
                }
                if (this.alternativeFontFace != null)
                {
                    this.alternativeFontFace.Dispose();
                }
            }
        }
    }
}
