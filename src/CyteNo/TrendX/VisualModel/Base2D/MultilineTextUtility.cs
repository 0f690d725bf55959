/*
 * Lays out multi-line text for WPF drawings. Glyphs are split into rows at each '\n', dropping a
 * '\r' just before it, and rows wider than an alignment width can be wrapped further. The widest
 * row and the row count give the total size, and each row gets its own place inside a rotated
 * rectangle. The private GetLines does the row splitting behind Split, the GetTextSize overloads
 * and the string CreateTextDrawing; an alignment width of double.MaxValue turns wrapping off.
 * GetRowsSource stacks the rows by line height plus line spacing, and CreateTextDrawing turns each
 * row into a drawing through TextUtility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	public static class MultilineTextUtility
	{
		/// <summary>
		/// One laid-out row: its glyph range, the strip it is aligned within, and the rectangle its
		/// text occupies inside that strip after alignment.
		/// </summary>
		public sealed class RowSource
		{
			private readonly TextUtility.GlyphRange glyphRange;
			private readonly RotatedRect2D alignmentRect;
			private readonly RotatedRect2D textRect;

			internal RowSource(TextUtility.GlyphRange glyphRange, RotatedRect2D alignmentRect, RotatedRect2D textRect)
			{
				this.glyphRange = glyphRange;
				this.alignmentRect = alignmentRect;
				this.textRect = textRect;
			}

			public TextUtility.GlyphRange GlyphRange
			{
				get { return this.glyphRange; }
			}

			public RotatedRect2D AlignmentRect
			{
				get { return this.alignmentRect; }
			}

			public RotatedRect2D TextRect
			{
				get { return this.textRect; }
			}
		}


		/// <summary>
		/// Both sets are built on first use from fixed character strings and are only read by the
		/// wrap-point search below.
		/// </summary>
		private static HashSet<char> s_alignmentWidthSplitChars;
		private static HashSet<char> s_afterSplitChars;

		private static bool IsAlignmentWidthSplitChar(int c)
		{
			// Code points above 0xFFFF cannot be stored as a char, so they never count as members.
			if ((c & ~0xFFFF) != 0)
			{
				return false;
			}

			if (MultilineTextUtility.s_alignmentWidthSplitChars == null)
			{
				MultilineTextUtility.s_alignmentWidthSplitChars = new HashSet<char>("");
			}

			return MultilineTextUtility.s_alignmentWidthSplitChars.Contains((char)c);
		}

		private static bool IsAfterSplitChar(int c)
		{
			if ((c & ~0xFFFF) != 0)
			{
				return false;
			}

			if (MultilineTextUtility.s_afterSplitChars == null)
			{
				MultilineTextUtility.s_afterSplitChars = new HashSet<char>("");
			}

			return MultilineTextUtility.s_afterSplitChars.Contains((char)c);
		}


		/// <summary>
		/// Breaks one row into pieces no wider than alignmentWidth by growing the current piece one
		/// glyph at a time. Example with five glyphs of width 10 and alignmentWidth 25: the third
		/// glyph makes the width 30, so [0,2] is yielded, then [2,2], and finally [4,1] after the
		/// loop. An empty range yields nothing.
		/// </summary>
		private static IEnumerable<TextUtility.GlyphRange> GetAlignmentWidthSplitedRanges(Font font, IList<TextUtility.Glyph> glyphs, TextUtility.GlyphRange range, double alignmentWidth)
		{
			// The small tolerance keeps a row whose measured width equals the limit, up to
			// rounding error, from being wrapped.
			alignmentWidth += RealType.TinyValue;
			var current = new TextUtility.GlyphRange(range.Start, 0);

			for (int i = 0; i < range.Count; ++i)
			{
				++current.Count;

				// A piece with a single glyph is never split, even if that glyph alone is wider
				// than the limit.
				if (current.Count <= 1)
				{
					continue;
				}

				double w = TextUtility.GetWidth(font, glyphs, current);

				if (w <= alignmentWidth)
				{
					continue;
				}

				// The glyph that overflowed is dropped, and the break point is moved back while
				// the glyph that would start the next piece is in the first set or the glyph that
				// would end this piece is in the second set.
				--current.Count;
				int backCount = 0;

				while (backCount < current.Count - 1)
				{
					int next = current.Start + current.Count - backCount;
					int prev = next - 1;
					int nextChar = glyphs[next].Char;
					int prevChar = glyphs[prev].Char;

					if (!MultilineTextUtility.IsAlignmentWidthSplitChar(nextChar) && !MultilineTextUtility.IsAfterSplitChar(prevChar))
					{
						break;
					}

					++backCount;
				}

				// If moving back would leave a single glyph, the search is abandoned and the break
				// stays at the width boundary.
				if (backCount == current.Count - 1)
				{
					backCount = 0;
				}

				current.Count -= backCount;
				yield return current;

				current.Start += current.Count;
				// The next piece starts with the glyphs pushed back by the search plus the glyph
				// that overflowed.
				current.Count = 1 + backCount;
			}

			if (current.Count != 0)
			{
				yield return current;
			}
		}

		/// <summary>
		/// Fills lines and/or lineWidths (either may be null) with the final rows in text order.
		/// Hard line breaks are found first and then, unless wrapping is off, each row that is too
		/// wide is wrapped.
		/// </summary>
		private static void GetLines(Font font, IList<TextUtility.Glyph> glyphs, double alignmentWidth, List<TextUtility.GlyphRange> lines, List<double> lineWidths)
		{
			List<Tuple<TextUtility.GlyphRange, double>> list;
			{
				int last = -1;

				IEnumerable<int> newLines = glyphs.Select((glyph, idx) =>
				{
// ReSharper disable AccessToModifiedClosure
					if (glyph.Char != '\n')
// ReSharper restore AccessToModifiedClosure
					{
						return -1;
					}

// ReSharper disable AccessToModifiedClosure
					return idx;
// ReSharper restore AccessToModifiedClosure
				})
				.Where(idx => idx != -1);

				// The glyph count is added as a final terminator, so the text after the last '\n'
				// forms a row. Even an empty glyph list therefore gives one empty row. The Select
				// relies on 'last' being updated in order during the single ToList pass.
				list = EnumerableUtility.Append(newLines, glyphs.Count())
				.Select(idx =>
				{
					int begin = last + 1;
					int count = idx - begin;
					last = idx;

					// Drops a '\r' in front of the break. The count cannot go negative: an empty
					// row's previous glyph is the preceding '\n', never a '\r'.
					if (idx - 1 >= 0 && glyphs[idx - 1].Char == '\r')
					{
						--count;
					}

					var glyphRange = new TextUtility.GlyphRange(begin, count);
					double width = TextUtility.GetWidth(font, glyphs, glyphRange);

					return Tuple.Create(glyphRange, width);
				})
				.ToList();
			}


			// double.MaxValue means no wrapping, so rows keep their hard-break widths.
			if (alignmentWidth == double.MaxValue)
			{
				if (lines != null)
				{
					lines.AddRange(list.Select(line => line.Item1));
				}

				if (lineWidths != null)
				{
					lineWidths.AddRange(list.Select(line => line.Item2));
				}

				return;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				Tuple<TextUtility.GlyphRange, double> line = list[i];

				if (line.Item2 <= alignmentWidth)
				{
					if (lines != null)
					{
						lines.Add(line.Item1);
					}

					if (lineWidths != null)
					{
						lineWidths.Add(line.Item2);
					}

					continue;
				}

				// alignment width split が必要
				{
					TextUtility.GlyphRange[] splitedRanges = MultilineTextUtility.GetAlignmentWidthSplitedRanges(font, glyphs, line.Item1, alignmentWidth).ToArray();

					if (lines != null)
					{
						lines.AddRange(splitedRanges);
					}

					if (lineWidths != null)
					{
// ReSharper disable PossibleMultipleEnumeration
						Func<TextUtility.GlyphRange, double> funcGetWidth = splitedRange => TextUtility.GetWidth(font, glyphs, splitedRange);
						// Widths are measured again for each wrapped piece, because the row's
						// stored width covers the whole row.
						IEnumerable<double> splitedLineWidths = splitedRanges.Select(funcGetWidth);
						lineWidths.AddRange(splitedLineWidths);
// ReSharper restore PossibleMultipleEnumeration
					}
				}
			}
		}

		private static IList<TextUtility.GlyphRange> GetLines(Font font, IList<TextUtility.Glyph> glyphs, double alignmentWidth)
		{
			var lines = new List<TextUtility.GlyphRange>();

			MultilineTextUtility.GetLines(font, glyphs, alignmentWidth, lines, null);

			if (lines.Count == 0)
			{
				// Returns null rather than an empty list when no row was produced.
				return null;
			}

			return lines;
		}

		/// <summary>
		/// テキストを、幅 alignmentWidth の位置で改行して得られる行に分割して、各行の範囲を返します。
		/// この改行は GetTextSize で得られる幅における改行と同一です。
		/// </summary>
		public static TextUtility.GlyphRange[] Split(Font font, IList<TextUtility.Glyph> glyphs, double alignmentWidth)
		{
			IList<TextUtility.GlyphRange> lines = MultilineTextUtility.GetLines(font, glyphs, alignmentWidth);

			return lines.ToArray();
		}

		/// <summary>
		/// Adds the background once for the whole text rectangle, with no glyph range, before the
		/// rows, so it lies beneath them. Each row is then drawn with the foreground brush only.
		/// The group is frozen, which makes it unmodifiable. Returns null when there are no rows.
		/// </summary>
		public static Drawing CreateTextDrawing(Brush bgBrush, Brush fgBrush, Font font, GlyphTypeface typeface, GlyphTypeface fbTypeface, IEnumerable<TextUtility.Glyph> glyphs, ICollection<TextUtility.GlyphRange> glyphRanges, RotatedRect2D alignmentRect, RotatedRect2D textRect, TextAlignment alignment)
		{
			IEnumerable<RowSource> rowSources = MultilineTextUtility.GetRowsSource(font, glyphs, glyphRanges, textRect, alignment);

			if (rowSources == null)
			{
				return null;
			}

			var drawingGroup = new DrawingGroup();

			if (bgBrush != null)
			{
				Drawing bg_dwg = TextUtility.CreateTextDrawing(bgBrush, null, font, typeface, fbTypeface, glyphs, null, alignmentRect, textRect, alignment);

				if (bg_dwg != null)
				{
					drawingGroup.Children.Add(bg_dwg);
				}
			}

			foreach (RowSource rowSource in rowSources)
			{
				Drawing line_dwg = TextUtility.CreateTextDrawing(null, fgBrush, font, typeface, fbTypeface, glyphs, rowSource.GlyphRange, rowSource.AlignmentRect, rowSource.TextRect, alignment);

				if (line_dwg != null)
				{
					drawingGroup.Children.Add(line_dwg);
				}
			}

			drawingGroup.Freeze();
			return drawingGroup;
		}

		public static Drawing CreateTextDrawing(Brush bgBrush, Brush fgBrush, Font font, string text, RotatedRect2D alignmentRect, RotatedRect2D textRect, TextAlignment alignment)
		{
			// Empty text leaves only a background to draw, and without any brush there is no
			// drawing at all.
			if (string.IsNullOrEmpty(text))
			{
				fgBrush = null;
			}

			if (bgBrush == null && fgBrush == null)
			{
				return null;
			}

			Font.Typefaces typeface = default(Font.Typefaces);
			Font.Typefaces fbTypeface = default(Font.Typefaces);
			TextUtility.Glyph[] glyphs = new TextUtility.Glyph[0];

			// Glyphs are only produced when there is foreground. Otherwise the empty array still
			// yields one empty row, so the background is drawn.
			if (fgBrush != null)
			{
				TextUtility.GetGlyphs(font, text, out typeface, out fbTypeface, out glyphs);
			}

			GlyphTypeface typface2D = typeface != null ? typeface.GlyphTypeface : null;
			GlyphTypeface fbTypface2D = fbTypeface != null ? fbTypeface.GlyphTypeface : null;
			// Wraps at the text rectangle's width.
			IList<TextUtility.GlyphRange> textRanges = MultilineTextUtility.GetLines(font, glyphs, textRect.Size.X);


			return MultilineTextUtility.CreateTextDrawing(bgBrush, fgBrush, font, typface2D, fbTypface2D, glyphs, textRanges, alignmentRect, textRect, alignment);
		}

		public static Drawing CreateTextDrawing(Brush bgBrush, Brush fgBrush, Font font, string text, RotatedRect2D alignmentRect, Vector2 textSize, TextAlignment alignment)
		{
			// Computes the text rectangle from the alignment rectangle, size and alignment, then
			// draws as above.
			RotatedRect2D textRect = TextUtility.GetTextRect(alignmentRect, textSize, alignment);
			return MultilineTextUtility.CreateTextDrawing(bgBrush, fgBrush, font, text, alignmentRect, textRect, alignment);
		}


		/// <summary>
		/// The width is the widest row. The height is row count × line height plus spacing between
		/// rows. Example: 3 rows, height 12, spacing 4 gives 36 + 8 = 44. No rows gives (0, 0).
		/// </summary>
		private static Vector2 GetTextSize(Font font, ICollection<double> lineWidths)
		{
			int lineCount = lineWidths.Count;

			double lineWidth;
			{
				if (lineCount > 0)
				{
					lineWidth = lineWidths.Max();
				}
// ReSharper disable HeuristicUnreachableCode
				else
// ReSharper restore HeuristicUnreachableCode
				{
					lineWidth = 0.0;
				}
			}

			double height = TextUtility.GetHeight(font) * lineCount;

			if (lineCount > 1)
			{
				height += font.LineSpacing * (lineCount - 1);
			}

			return new Vector2(lineWidth, height);
		}


		public static Vector2 GetTextSize(Font font, IEnumerable<TextUtility.Glyph> glyphs, IEnumerable<TextUtility.GlyphRange> glyphRanges, double textAngle, Matrix2D? matrix)
		{
			// The transformed font is used both for row widths and for line height and spacing.
			font = TextUtility.TransformFont(font, textAngle, matrix);
			{
				double[] lineWidths = glyphRanges.Select(range => TextUtility.GetWidth(font, glyphs, range)).ToArray();
				return GetTextSize(font, lineWidths);
			}
		}

		public static Vector2 GetTextSize(Font font, IList<TextUtility.Glyph> glyphs, double alignmentWidth, double textAngle, Matrix2D? matrix)
		{
			font = TextUtility.TransformFont(font, textAngle, matrix);
			var lineWidths = new List<double>();
			MultilineTextUtility.GetLines(font, glyphs, alignmentWidth, null, lineWidths);

			return GetTextSize(font, lineWidths);
		}

		public static Vector2 GetTextSize(Font font, string text, double alignmentWidth, double textAngle, Matrix2D? matrix)
		{
			var glyphs = TextUtility.GetGlyphs(font, text);

			// Text that yields no glyphs measures as zero.
			if (glyphs == null)
			{
				return Vector2.Zero;
			}

			return MultilineTextUtility.GetTextSize(font, glyphs, alignmentWidth, textAngle, matrix);
		}

		public static Vector2 GetTextSize(Font font, IList<TextUtility.Glyph> glyphs, double textAngle, Matrix2D? matrix)
		{
			// The overloads without alignmentWidth pass double.MaxValue, which disables wrapping.
			return MultilineTextUtility.GetTextSize(font, glyphs, double.MaxValue, textAngle, matrix);
		}

		public static Vector2 GetTextSize(Font font, string text, double textAngle, Matrix2D? matrix)
		{
			return MultilineTextUtility.GetTextSize(font, text, double.MaxValue, textAngle, matrix);
		}

		public static Vector2 GetTextSize(Font font, IEnumerable<TextUtility.Glyph> glyphs, IEnumerable<TextUtility.GlyphRange> glyphRanges)
		{
			return MultilineTextUtility.GetTextSize(font, glyphs, glyphRanges, 0.0, default(Matrix2D?));
		}

		public static Vector2 GetTextSize(Font font, IList<TextUtility.Glyph> glyphs, double alignmentWidth)
		{
			return MultilineTextUtility.GetTextSize(font, glyphs, alignmentWidth, 0.0, default(Matrix2D?));
		}

		public static Vector2 GetTextSize(Font font, string text, double alignmentWidth)
		{
			return MultilineTextUtility.GetTextSize(font, text, alignmentWidth, 0.0, default(Matrix2D?));
		}

		public static Vector2 GetTextSize(Font font, IList<TextUtility.Glyph> glyphs)
		{
			return MultilineTextUtility.GetTextSize(font, glyphs, double.MaxValue);
		}

		public static Vector2 GetTextSize(Font font, string text)
		{
			return MultilineTextUtility.GetTextSize(font, text, double.MaxValue);
		}


		/// <summary>
		/// Returns null for null or empty ranges. Otherwise it returns a lazy sequence that
		/// measures and places each row again on every enumeration.
		/// </summary>
		public static IEnumerable<RowSource> GetRowsSource(Font font, IEnumerable<TextUtility.Glyph> glyphs, ICollection<TextUtility.GlyphRange> glyphRanges, RotatedRect2D textRect, TextAlignment alignment)
		{
			if (glyphRanges == null)
			{
				return null;
			}

			if (glyphRanges.Count == 0)
			{
				return null;
			}

			double lineHeight = TextUtility.GetHeight(font);
			Vector2 heightVector = textRect.HeightVector;
			Vector2 normalizedHeightVector = Vector2.Normalize(heightVector);
			Vector2 insetPos = normalizedHeightVector * lineHeight;
			Vector2 insetSize = normalizedHeightVector * font.LineSpacing;
			Vector2 offsetPos = -(insetPos + insetSize);

			// The rectangle becomes a one-line strip at the far end of the height vector, where
			// the first row goes.
			textRect.Origin += heightVector - insetPos;
			textRect.Size.Y = lineHeight;

			return glyphRanges.Select((glyphRange, lineCount) =>
			{
				Vector2 size = TextUtility.GetTextSize(font, glyphs, glyphRange);

				RotatedRect2D alignmentRect = textRect;
				// Each later row moves back along the height direction by line height plus
				// spacing. Example: height 12 and spacing 4 put row 2 at 32 from the first.
				alignmentRect.Origin += offsetPos * lineCount;

				// The row's text rectangle comes from aligning the row's own measured size within
				// its strip.
				RotatedRect2D rect = TextUtility.GetTextRect(alignmentRect, size, alignment);

				return new RowSource(glyphRange, alignmentRect, rect);
			});
		}
	}
}
