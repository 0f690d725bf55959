/*
 * Renders a text element through GDI+. Draw turns the stored colours into brushes, skipping fully
 * transparent ones, and builds a TextFontCache; DrawTextByGdi2D then fills the background and
 * checks the draw restriction. DrawText2 creates the GDI fonts from the glyph resource's typefaces
 * and draws either one line or one row per glyph range. Each line is drawn in four passes, one for
 * each combination of rotated and fallback glyphs, followed by the underline and strikethrough.
 * Text too small to read, or text whose drawing throws, is shown as a solid bar instead. Brushes,
 * fonts and the string format are all released in Draw's finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using static CyteNo.TrendX.VisualModel.Base2D.TextUtility;
using ColorConverter = CyteNo.TrendX.Graphics.Gdi.ColorConverter;
using GdiFont = System.Drawing.Font;
using GlyphTypeface = System.Windows.Media.GlyphTypeface;
using TxFont = CyteNo.TrendX.VisualModel.Base2D.Font;
using WinColor = System.Windows.Media.Color;
using WinPoint = System.Windows.Point;
using FontStyle = System.Drawing.FontStyle;
using FontStyles = CyteNo.TrendX.VisualModel.Base2D.FontStyle;


namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class TextElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		/// <summary>
		/// Supplies the glyphs, typefaces and fallback typefaces that DrawText2 reads at draw time.
		/// </summary>
		private readonly GlyphsElementResource glyphsResource;
		/// <summary>
		/// When null, the text is drawn as a single line; otherwise its ranges split the glyphs
		/// into rows.
		/// </summary>
		private readonly GlyphRangesElementResource glyphRangesResource;

		/// <summary>
		/// Colours are stored as packed ARGB, so Draw can test the alpha byte with a mask.
		/// </summary>
		private readonly uint bgColor;
		private readonly uint fgColor;

		private readonly TxFont font;
		private readonly TextAlignment alignment;

		/// <summary>
		/// Background area and the rectangle the glyph run is aligned within; it is filled together
		/// with textRect.
		/// </summary>
		private readonly RotatedRect2D alignRect;
		/// <summary>
		/// Rectangle holding the text itself; its angle sets the rotation and its height the line
		/// height.
		/// </summary>
		private readonly RotatedRect2D textRect;


		public TextElementDrawFragmentGdi2D(GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, WinColor bgColor, WinColor fgColor,
				TxFont font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
		{
			this.glyphsResource = glyphsResource;
			this.glyphRangesResource = glyphRangesResource;
			this.bgColor = ColorType.ToArgb(bgColor);
			this.fgColor = ColorType.ToArgb(fgColor);
			this.font = font;
			this.alignment = alignment;
			this.alignRect = alignRect;
			this.textRect = textRect;
		}

		/// <summary>
		/// Passes no glyph-ranges resource, which selects the single-line path.
		/// </summary>
		public TextElementDrawFragmentGdi2D(GlyphsElementResource glyphsResource, WinColor bgColor, WinColor fgColor,
				TxFont font, TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
			: this(glyphsResource, null, bgColor, fgColor, font, alignment, alignRect, textRect)
		{
		}

		/// <summary>
		/// Builds the glyph resource from the font and a plain string.
		/// </summary>
		[Obsolete("TextElementDrawFragmentGdi2D(GlyphsElementResource,WinColor,WinColor,TxFont,TextAlignment,RotatedRect2D,RotatedRect2D)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextElementDrawFragmentGdi2D(WinColor bgColor, WinColor fgColor, TxFont font, string text,
				TextAlignment alignment, RotatedRect2D alignRect, RotatedRect2D textRect)
			: this(new GlyphsElementResource(font, text), bgColor, fgColor, font, alignment, alignRect, textRect)
		{
		}


		/// <summary>
		/// Fills both rectangles with the background brush, rotated by textRect's angle. It draws
		/// nothing when there is no brush or when the draw restriction for alignRect's rough size
		/// includes NoDraw.
		/// </summary>
		private static void DrawBackground(ElementDrawFragmentContextGdi2D context, Brush bgBrush, RotatedRect2D alignRect, RotatedRect2D textRect)
		{
			if (bgBrush == null)
				return;

			var alignRectSize = alignRect.RoughBounds.Size;
			var restriction = context.GetDrawRestriction(alignRectSize);

			if ((restriction & DrawRestrictionGdi2D.NoDraw) != 0)
				return;

			var angle = textRect.Angle;
			var angleIsTiny = AngleType.IsTiny(angle);

			// A rotation is pushed only for angles that are not tiny, which leaves axis-aligned
			// text untransformed.
			Matrix2D? transform = null;

			if (!angleIsTiny)
				transform = Matrix2D.Rotation(angle);

			if (transform.HasValue)
				context.PushTransform(transform.Value);

			try
			{
				var graphics = context.Graphics;

				if (!angleIsTiny)
				{
					alignRect.Origin.Rotate(-angle);
					textRect.Origin.Rotate(-angle);
				}

				var alignRectRect = GeometryConverter.ToGdi(alignRect.GetRect());
				var textRectRect = GeometryConverter.ToGdi(textRect.GetRect());

				graphics.FillRectangle(bgBrush, alignRectRect);
				graphics.FillRectangle(bgBrush, textRectRect);
			}
			finally
			{
				if (transform.HasValue)
				{
					context.PopTransform();
				}
			}
		}

		/// <summary>
		/// Draws the whole run in one GDI+ call. It is used when the glyph source has no per-glyph
		/// offsets, and each int code is narrowed to a single UTF-16 char.
		/// </summary>
		private static void DrawString(ElementDrawFragmentContextGdi2D context, Brush fgBrush, TextFontCache cache, GdiFont font, double lineSpacing, int[] chars, Vector2 drawOrigin)
		{
			if (font == null)
				return;

			var text = new string(chars.Select(chr => (char)chr).ToArray());

			var baseFont = cache.font;
			var isVertical = (baseFont.Style & FontStyles.Vertical) != 0;

			// lineSpacing arrives as an ascent/em ratio, so multiplying by the font size gives the
			// ascent in world units. For example, ratio 0.9 at size 20 gives 18.
			lineSpacing *= baseFont.Size;

			// The origin is moved back by the ascent: upward for horizontal text, rightward for
			// vertical text. This places the top of the GDI+ text cell above the origin.
			if (!isVertical)
				drawOrigin.Y -= lineSpacing;
			else
				drawOrigin.X += lineSpacing;

			var graphics = context.Graphics;
			var drawOriginPoint = GeometryConverter.ToGdi(drawOrigin);
			graphics.DrawString(text, font, fgBrush, drawOriginPoint, cache.stringFormat);
		}

		/// <summary>
		/// Draws one character at a time, using per-glyph offsets and advance widths. The offsets,
		/// widths and chars arrays are indexed together and must be at least as long as chars.
		/// </summary>
		private static void DrawString(ElementDrawFragmentContextGdi2D context, Brush fgBrush, TextFontCache cache, GdiFont font, double lineSpacing, int[] chars, double[] widths, Vector2 origin, WinPoint[] offsets)
		{
			if (font == null)
				return;

			var baseFont = cache.font;
			var isVertical = (baseFont.Style & FontStyles.Vertical) != 0;

			lineSpacing *= baseFont.Size;

			if (!isVertical)
				origin.Y -= lineSpacing;
			else
				origin.X += lineSpacing;

			var graphics = context.Graphics;

			for (var i = 0; i < chars.Length; ++i)
			{
				var chr = (char)chars[i];
				var width = widths[i];
				var offset = offsets[i];

				var text = new string(chr, 1);
				var position = origin;

				// Horizontal offsets count Y upward, so Y is subtracted; vertical text swaps the
				// axes, taking X from offset.Y and Y from offset.X.
				if (!isVertical)
				{
					position.X = position.X + offset.X;
					position.Y = position.Y - offset.Y;
				}
				else
				{
					position.X = position.X + offset.Y;
					position.Y = position.Y + offset.X;
				}

				var drawOriginPoint = GeometryConverter.ToGdi(position);
				graphics.DrawString(text, font, fgBrush, drawOriginPoint, cache.stringFormat);

				// Advances the pen by the glyph's width along the writing direction. With widths
				// 10 and 12 starting at x=0, the glyphs land at x=0 and then x=10.
				if (!isVertical)
					origin.X = origin.X + width;
				else
					origin.Y = origin.Y + width;
			}
		}

		/// <summary>
		/// Draws only the glyphs of the given type. GetGlyphRunSource returns null when there are
		/// none, and then the pass does nothing.
		/// </summary>
		private static void DrawText(ElementDrawFragmentContextGdi2D context, Brush fgBrush, TextFontCache cache, TextAlignment alignment, Glyph[] glyphs, GlyphRange? glyphRange,
				RotatedRect2D alignRect, GlyphType type)
		{
			var baseFont = cache.font;
			var glyphSource = TextUtility.GetGlyphRunSource(baseFont, glyphs, glyphRange, alignRect, alignment, type, true);

			if (glyphSource == null)
				return;

			GdiFont font;
			double lineSpacing;

			// Fallback glyphs use the fallback font and its ascent ratio. If no fallback font was
			// created, DrawString returns without drawing.
			if ((type & GlyphType.Fallback) == 0)
			{
				font = cache.primaryFont;
				lineSpacing = cache.primaryAscentRatio;
			}
			else
			{
				font = cache.fallbackFont;
				lineSpacing = cache.fallbackAscentRatio;
			}

			if (glyphSource.Offsets == null)
			{
				DrawString(context, fgBrush, cache, font, lineSpacing, glyphSource.Chars, (Vector2)glyphSource.Origin);
				return;
			}

			DrawString(context, fgBrush, cache, font, lineSpacing, glyphSource.Chars, glyphSource.Widths, (Vector2)glyphSource.Origin, glyphSource.Offsets);
		}

		/// <summary>
		/// Stands in for text by drawing a bar along the middle of textRect. Its thickness is half
		/// the rect's height, but at least one device unit expressed in section units. For example,
		/// height 0.6 with DeviceToSectionScaling 0.5 gives max(0.3, 0.5) = 0.5.
		/// </summary>
		private static void DrawLine(ElementDrawFragmentContextGdi2D context, Brush fgBrush, RotatedRect2D textRect)
		{
			var thickness = (float)System.Math.Max(textRect.Size.Y / 2.0, 1.0 * context.DeviceToSectionScaling);

			Vector2 widthVector, heightVector;
			textRect.GetSizeVectors(out widthVector, out heightVector);

			var start = textRect.Origin + heightVector / 2.0;
			var line = new Line2D(start, widthVector);

			var graphics = context.Graphics;
			var startPoint = GeometryConverter.ToGdi(line.Start);
			var endPoint = GeometryConverter.ToGdi(line.End);

			using (var pen = new Pen(fgBrush, thickness))
			{
				graphics.DrawLine(pen, startPoint, endPoint);
			}
		}

		/// <summary>
		/// Draws the underline and strikethrough that GetLinesSource reports as enabled, each with
		/// its own thickness. A null source means there are no lines to draw.
		/// </summary>
		private static void DrawDecorationLines(ElementDrawFragmentContextGdi2D context, Brush fgBrush, TxFont font, GlyphTypeface glyphTypeface, RotatedRect2D textRect)
		{
			var linesSource = TextUtility.GetLinesSource(font, glyphTypeface, textRect);

			if (linesSource == null)
				return;

			var graphics = context.Graphics;

			if (linesSource.UnderlineIsEnabled)
			{
				var thickness = (float)linesSource.UnderlineThickness;
				var startPoint = GeometryConverter.ToGdi(linesSource.UnderlineLine.Start);
				var endPoint = GeometryConverter.ToGdi(linesSource.UnderlineLine.End);

				using (var pen = new Pen(fgBrush, thickness))
				{
					graphics.DrawLine(pen, startPoint, endPoint);
				}
			}

			if (linesSource.StrikethroughIsEnabled)
			{
				var thickness = (float)linesSource.StrikethroughThickness;
				var startPoint = GeometryConverter.ToGdi(linesSource.StrikethroughLine.Start);
				var endPoint = GeometryConverter.ToGdi(linesSource.StrikethroughLine.End);

				using (var pen = new Pen(fgBrush, thickness))
				{
					graphics.DrawLine(pen, startPoint, endPoint);
				}
			}
		}

		/// <summary>
		/// Draws one line of text. It expects cache.SetFonts to have been called already, because
		/// the GDI fonts are read from the cache.
		/// </summary>
		private static void DrawText(ElementDrawFragmentContextGdi2D context, Brush fgBrush, TextFontCache cache, GlyphTypeface glyphTypeface, TextAlignment alignment, Glyph[] glyphs, GlyphRange? glyphRange,
				RotatedRect2D alignRect, RotatedRect2D textRect)
		{
			var lineHeight = textRect.Size.Y * context.SectionToDeviceScaling;

			// A line shorter than 2 device units is drawn as a bar instead of glyphs.
			if (lineHeight < 2.0)
			{
				DrawLine(context, fgBrush, textRect);
				return;
			}

			var font = cache.font;

			try
			{
				var transform = TextUtility.GetGlyphRunTransform(font, textRect, true);
				context.PushTransform(transform);

				try
				{
					// Four passes cover every glyph category: plain, rotated, fallback, and
					// rotated fallback.
					var types = new[] { default(GlyphType), GlyphType.Rotated, GlyphType.Fallback, GlyphType.Rotated | GlyphType.Fallback };

					foreach (var type in types)
					{
						DrawText(context, fgBrush, cache, alignment, glyphs, glyphRange, alignRect, type);
					}
				}
				finally
				{
					context.PopTransform();
				}
			}
			catch
			{
				DrawLine(context, fgBrush, textRect);
				return;
			}

			DrawDecorationLines(context, fgBrush, font, glyphTypeface, textRect);
		}

		/// <summary>
		/// If glyphs are null, nothing is drawn. If a ranges resource exists but its ranges are
		/// null, nothing is drawn either; if there is no ranges resource at all, the text is drawn
		/// as one line.
		/// </summary>
		private static void DrawText2(ElementDrawFragmentContextGdi2D context, GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, Brush fgBrush, TextFontCache cache,
				TextAlignment textAlignment, RotatedRect2D alignRect, RotatedRect2D textRect)
		{
			var font = cache.font;
			var glyphs = glyphsResource.Glyphs;

			if (glyphs == null)
				return;

			IList<GlyphRange> glyphRanges = null;

			if (glyphRangesResource != null)
			{
				glyphRanges = glyphRangesResource.GlyphRanges;

				if (glyphRanges == null)
					return;
			}

			var typefaces = glyphsResource.Typefaces;
			var fallbackTypefaces = glyphsResource.FallbackTypefaces;
			// Fonts must be set here, before any DrawText call, because the per-type passes read
			// primaryFont, fallbackFont and stringFormat from the cache.
			cache.SetFonts(typefaces, fallbackTypefaces);

			Vector2 suitableTranslation;
			var suitableTransform = context.GetSuitableTranslation(textRect.Center, out suitableTranslation);

			// When the context offers a translation for the text centre, it is pushed as a
			// transform and textRect's origin is shifted by the same vector. The push is undone in
			// the finally block.
			if (suitableTransform.HasValue)
			{
				context.PushTransform(suitableTransform.Value);
				textRect.Origin = textRect.Origin + suitableTranslation;
			}

			try
			{
				GlyphTypeface glyphTypeface;

				if (typefaces == null)
					glyphTypeface = null;
				else
					glyphTypeface = typefaces.GlyphTypeface;

				if (glyphRanges == null)
				{
					DrawText(context, fgBrush, cache, glyphTypeface, textAlignment, glyphs, null, alignRect, textRect);
					return;
				}

				// Each row supplies its own glyph range, alignment rectangle and text rectangle,
				// and each row is drawn as a single line.
				var rowsSource = MultilineTextUtility.GetRowsSource(font, glyphs, glyphRanges, textRect, textAlignment);

				foreach (var rowSource in rowsSource)
				{
					DrawText(context, fgBrush, cache, glyphTypeface, textAlignment, glyphs, rowSource.GlyphRange, rowSource.AlignmentRect, rowSource.TextRect);
				}
			}
			finally
			{
				if (suitableTransform.HasValue)
				{
					context.PopTransform();
				}
			}
		}

		/// <summary>
		/// The background is drawn even when there is no foreground brush or font cache. Text is
		/// drawn only when both exist and textRect is not NoDraw-restricted.
		/// </summary>
		private static void DrawTextByGdi2D(ElementDrawFragmentContextGdi2D context, GlyphsElementResource glyphsResource, GlyphRangesElementResource glyphRangesResource, Brush bgBrush, Brush fgBrush, TextFontCache cache,
				TextAlignment textAlignment, RotatedRect2D alignRect, RotatedRect2D textRect)
		{
			DrawBackground(context, bgBrush, alignRect, textRect);

			if (fgBrush == null || cache == null)
				return;

			var textRectSize = textRect.RoughBounds.Size;
			var restriction = context.GetDrawRestriction(textRectSize);

			if ((restriction & DrawRestrictionGdi2D.NoDraw) != 0)
				return;

			DrawText2(context, glyphsResource, glyphRangesResource, fgBrush, cache, textAlignment, alignRect, textRect);
		}

		/// <summary>
		/// Entry point for callers that own the brushes and cache themselves; it always draws a
		/// single line.
		/// </summary>
		internal static void DrawText(ElementDrawFragmentContextGdi2D context, GlyphsElementResource glyphsResource,
				Brush bgBrush, Brush fgBrush, TextFontCache cache, TextAlignment textAlignment, RotatedRect2D alignRect, RotatedRect2D textRect)
		{
			DrawTextByGdi2D(context, glyphsResource, null, bgBrush, fgBrush, cache, textAlignment, alignRect, textRect);
		}

		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			var renderContext = context.RenderContext;

			SolidBrushValue bg = null;
			SolidBrushValue fg = null;
			TextFontCache cache = null;

			try
			{
				// A zero alpha byte means fully transparent, so no brush is made. For example,
				// 0x00FFFFFF produces no background brush.
				if ((bgColor & 0xFF000000) != 0)
				{
					var color = ColorConverter.ToGdiColor(bgColor);
					bg = renderContext.CreateSolidBrush(color);
				}

				if ((fgColor & 0xFF000000) != 0)
				{
					var color1 = ColorConverter.ToGdiColor(fgColor);
					fg = renderContext.CreateSolidBrush(color1);
				}

				// A font cache is needed only when there is text colour to draw. It can still be
				// null for a near-zero font size.
				if (fg != null)
				{
					cache = TextFontCache.Create(font);
				}

				SolidBrush bg1;

				if (bg != null)
					bg1 = bg.Value;
				else
					bg1 = null;

				SolidBrush fg1;

				if (fg != null)
					fg1 = fg.Value;
				else
					fg1 = null;

				DrawTextByGdi2D(context, glyphsResource, glyphRangesResource, bg1, fg1, cache, alignment, alignRect, textRect);
			}
			finally
			{
				if (cache != null)
				{
					cache.Release();
				}

				if (bg != null)
				{
					bg.Dispose();
				}

				if (fg != null)
				{
					fg.Dispose();
				}
			}
		}

		/// <summary>
		/// Holds the GDI fonts, ascent ratios and string format for one Draw call. The fields are
		/// filled by SetFonts and freed by Release.
		/// </summary>
		internal sealed class TextFontCache
		{
			private TextFontCache(TxFont font)
			{
				this.font = font;
			}

			public static TextFontCache Create(TxFont font)
			{
				// A near-zero font size yields no cache, so only the background is drawn.
				if (RealType.IsTiny(font.Size))
					return null;
				return new TextFontCache(font);
			}


			public readonly TxFont font;
			public GdiFont primaryFont;
			public GdiFont fallbackFont;
			public double primaryAscentRatio;
			public double fallbackAscentRatio;
			public StringFormat stringFormat;


			/// <summary>
			/// Builds a GDI+ font from the first Win32 family name, sized in world units so it
			/// scales with the pushed transforms. Returns null when typefaces is null.
			/// </summary>
			private GdiFont CreateFont(TxFont.Typefaces typefaces)
			{
				if (typefaces == null)
					return null;

				var candidatFamilyName = typefaces.GlyphTypeface.Win32FamilyNames.First();
				var familyName = candidatFamilyName.Value;
				var size = (float)font.Size;
				var style = FontStyle.Regular;
				var vertical = (font.Style & FontStyles.Vertical) != 0;

				using (var family = new FontFamily(familyName))
				{
					if ((font.Style & FontStyles.Bold) != 0)
						style |= FontStyle.Bold;

					if ((font.Style & FontStyles.Italic) != 0)
						style |= FontStyle.Italic;

					// When the requested style is unavailable, the alternatives are tried in
					// order, skipping any equal to the request. For example, with Bold|Italic the
					// order is Bold, Italic, Regular, and then the rest. If none is available,
					// FirstOrDefault yields Regular.
					if (!family.IsStyleAvailable(style))
					{
						var styles = new[]
						{
							style & ~FontStyle.Italic,
							style & ~FontStyle.Bold,
							style & ~FontStyle.Italic & ~FontStyle.Bold,
							style | FontStyle.Bold,
							style | FontStyle.Italic,
							style | FontStyle.Bold | FontStyle.Italic
						};

						style = styles.Where(candidatStyle => candidatStyle != style).FirstOrDefault(candidatStyle => family.IsStyleAvailable(candidatStyle));
					}
				}

				return new GdiFont(familyName, size, style, GraphicsUnit.World, 1, vertical);
			}

			/// <summary>
			/// Ascent divided by em height, both in design units. For example, 1854/2048 gives
			/// about 0.905. A null font gives 0.
			/// </summary>
			private double GetAscentRatio(GdiFont font)
			{
				if (font == null)
					return 0.0;
				var family = font.FontFamily;
				var style = font.Style;
				var ascent = family.GetCellAscent(style);
				var emHeight = family.GetEmHeight(style);
				return (double)ascent / (double)emHeight;
			}

			public void SetFonts(TxFont.Typefaces typefaces, TxFont.Typefaces fallbackTypefaces)
			{
				var rotated = (font.Style & FontStyles.Vertical) != 0;
				primaryFont = CreateFont(typefaces);
				primaryAscentRatio = GetAscentRatio(primaryFont);

				// Without fallback typefaces, fallbackFont and its ratio keep their previous
				// values, null and 0 on a new cache.
				if (fallbackTypefaces != null)
				{
					fallbackFont = CreateFont(fallbackTypefaces);
					fallbackAscentRatio = GetAscentRatio(fallbackFont);
				}

				// The clone is owned by this cache and disposed in Release.
				var format = (StringFormat)StringFormat.GenericTypographic.Clone();

				if (rotated)
					format.FormatFlags |= StringFormatFlags.DirectionVertical;

				// Vertical text sets the vertical direction flag and uses Far line alignment;
				// horizontal text uses Near.
				format.LineAlignment = rotated ? StringAlignment.Far : StringAlignment.Near;
				format.Alignment = StringAlignment.Near;
				stringFormat = format;
			}

			public void Release()
			{
				if (stringFormat != null)
					stringFormat.Dispose();

				if (primaryFont != null)
					primaryFont.Dispose();

				if (fallbackFont != null)
					fallbackFont.Dispose();
			}
		}
	}
}
