/*
 * Draws a text element by handing colours, font, alignment and two rectangles to a shared resource
 * object that builds a Drawing. Draw picks a transform from the centre of the text rectangle, and
 * when one is pushed, DrawCore moves both rectangles by the matching translation. DrawCore decides
 * for each colour whether it takes part. The background is judged by the alignment rectangle and
 * the foreground by the text rectangle. A colour is passed on only if its alpha byte is nonzero
 * and the context's restriction for that size allows drawing; otherwise 0 is passed. The
 * resource's Drawing is emitted if it exists.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows.Media;
using System.ComponentModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 文字列の描画オブジェクトを示します。
    /// </summary>
    public sealed class TextElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
    {
        private readonly Text2DElementDrawFragmentResourceWpf2D resource;
        private readonly GlyphsElementResource glyphsResource;
        private readonly GlyphRangesElementResource glyphRangesResource;
        /// <summary>
        /// Colours are stored as packed ARGB integers with alpha in the top byte, so DrawCore can
        /// test visibility with a single mask.
        /// </summary>
        private readonly UInt32 backgroundColor, foregroundColor;
        private readonly Font font;
        private readonly TextAlignment alignment;
        private readonly RotatedRect2D alignRect, textRect;

        /// <summary>指定した値で<see cref="TextElementDrawFragmentWpf2D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="resource">リソース。</param>
        /// <param name="glyphsResource">描画を行う際に使用するグリフ情報。</param>
        /// <param name="glyphRangesResource">描画を行う際に使用する範囲情報。</param>
        /// <param name="bgColor">背景色。</param>
        /// <param name="fgColor">前景色。</param>
        /// <param name="font">フォント。</param>
        /// <param name="alignment">文字の水平方向位置合わせを示す値。</param>
        /// <param name="alignRect">配置領域。</param>
        /// <param name="textRect">文字列領域。</param>
        public TextElementDrawFragmentWpf2D(Text2DElementDrawFragmentResourceWpf2D resource,
            GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource,
            Color bgColor, Color fgColor, Font font, TextAlignment alignment, RotatedRect2D
            alignRect, RotatedRect2D textRect)
        {
            this.resource = resource;
            this.glyphsResource = glyphsResource;
            this.glyphRangesResource = glyphRangesResource;
            // Both colours are converted once here, and DrawCore reuses the packed values on every
            // draw.
            this.backgroundColor = ColorType.ToArgb(bgColor);
            foregroundColor = ColorType.ToArgb(fgColor);
            this.font = font;
            this.alignment = alignment;
            this.alignRect = alignRect;
            this.textRect = textRect;
        }

        /// <summary>指定した値で<see cref="TextElementDrawFragmentWpf2D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="resource">リソース。</param>
        /// <param name="glyphsResource">描画を行う際に使用するグリフ情報。</param>
        /// <param name="bgColor">背景色。</param>
        /// <param name="fgColor">前景色。</param>
        /// <param name="font">フォント。</param>
        /// <param name="alignment">文字の水平方向位置合わせを示す値。</param>
        /// <param name="alignRect">配置領域。</param>
        /// <param name="textRect">文字列領域。</param>
        public TextElementDrawFragmentWpf2D(Text2DElementDrawFragmentResourceWpf2D resource,
            GlyphsElementResource glyphsResource, Color bgColor, Color fgColor, Font font,
            TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect) :
            this(resource, glyphsResource, null, bgColor, fgColor, font, alignment, alignRect,
            textRect)
        { }

        /// <summary>指定した値で<see cref="TextElementDrawFragmentWpf2D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="resource">リソース。</param>
        /// <param name="bgColor">背景色。</param>
        /// <param name="fgColor">前景色。</param>
        /// <param name="font">フォント。</param>
        /// <param name="text">表示文字列。</param>
        /// <param name="alignment">文字の水平方向位置合わせを示す値。</param>
        /// <param name="alignRect">配置領域。</param>
        /// <param name="textRect">文字列領域。</param>
        [Obsolete("TextElementDrawFragmentWpf2D(Text2DElementDrawFragmentResourceWpf2D," +
            "GlyphsElementResource,Color,Color,Font,TextAlignment,RotatedRect2D,RotatedRect2D)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TextElementDrawFragmentWpf2D(Text2DElementDrawFragmentResourceWpf2D
            resource, Color bgColor, Color fgColor, Font font, string text,
            TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect) :
            this(resource, new GlyphsElementResource(font, text), null, bgColor, fgColor, font, alignment, alignRect, textRect)
        { }

        /// <summary>
        /// offset, when present, is the translation that matches a transform pushed by Draw.
        /// </summary>
        private void DrawCore(ElementDrawFragmentContextWpf2D context, Vector2? offset)
        {
            // Both rectangles get the same offset, so their placement relative to each other is
            // unchanged.
            RotatedRect2D alignRect = this.alignRect, textRect = this.textRect;
            if (offset.HasValue)
            {
                alignRect.Origin = alignRect.Origin + offset.Value;
                textRect.Origin = textRect.Origin + offset.Value;
            }
            var dc = context.DrawingContext;
            // 0 marks a skipped layer: a colour stays 0 unless it is visible and allowed below.
            uint bgColor = 0, fgColor = 0;
            // 姑息策: 余計な描画を排除してパフォーマンスを向上させることを意図しています。
            if (0u != (this.backgroundColor & 0xFF000000u))
            {
                // Example: a background of 0x80FFFFFF has alpha 0x80, so it passes the mask and
                // its restriction is read; 0x00FFFFFF has alpha 0 and is skipped without asking
                // the context.
                var size = alignRect.RoughBounds.Size;
                var restriction = context.GetDrawRestriction(size);
                // A colour is kept only when the restriction for its rectangle's size lacks the
                // no-draw flag; otherwise it stays 0 and that layer is skipped, which is how text too
                // large to show is left out.
                if (0 == (restriction & DrawRestrictionWpf2D.NoDraw))
                    bgColor = this.backgroundColor;
            }
            // The foreground is judged by the size of the text rectangle, separately from the
            // background, so one layer can be dropped while the other is still drawn.
            if (0u != (foregroundColor & 0xFF000000u))
            {
                var size = textRect.RoughBounds.Size;
                var restriction = context.GetDrawRestriction(size);
                if (0 == (restriction & DrawRestrictionWpf2D.NoDraw))
                    fgColor = foregroundColor;
            }
            // UpdateDrawing runs on every draw with the possibly offset rectangles and the chosen
            // colours. The glyph ranges resource is null when one of the shorter constructors was
            // used.
            resource.UpdateDrawing(glyphsResource, glyphRangesResource, bgColor, fgColor, font, alignment,
                alignRect, textRect);
            // The resource may leave Drawing null, and in that case nothing is emitted.
            var drawing = resource.Drawing;
            if (null != drawing) dc.DrawDrawing(drawing);
        }

        /// <summary>
        /// 指定したレンダリング コンテキストに対して描画を実行します。
        /// </summary>
        /// <param name="context">描画先のコンテンツ。</param>
        public override void Draw(ElementDrawFragmentContextWpf2D context)
        {
            var rect = this.textRect;
            Rect2D bounds = rect.RoughBounds;
            Vector2 point = bounds.Center, translation;
            // The transform is chosen from the centre of the text rectangle's rough bounds, not
            // from the alignment rectangle.
            var matrix = context.GetSuitableTranslation(point, out translation);
            // When a transform is pushed, PopTransform in finally keeps the stack balanced if
            // DrawCore throws; otherwise DrawCore draws with no offset.
            if (null != matrix)
            {
                context.PushTransform(matrix.Value);
                try
                {
                    DrawCore(context, translation);
                }
                finally { context.PopTransform(); }
            }
            else DrawCore(context, null);
        }
    }
}
