using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D のテキスト（1 行の文字列）のグリフ、寸法、配置を求め、描画を作ります。
	/// </summary>
	/// <remarks>
	/// テキストの座標系は断面座標系（Y は上向き）です。テキストの矩形（テキスト矩形）は、配置矩形の中に
	/// <see cref="TextAlignment"/> に従って置かれ、配置矩形と同じ向きを持ちます。
	/// </remarks>
	public static class TextUtility
	{
		#region 型

		/// <summary>
		/// テキストの 1 文字のグリフを表します。
		/// </summary>
		public struct Glyph
		{
			/// <summary>文字（Unicode のコードポイント）。</summary>
			public int Char;

			/// <summary>書体の中のグリフの番号。</summary>
			public ushort Index;

			/// <summary>グリフの送り幅（em 単位）。</summary>
			public double Width;

			/// <summary>フォントに文字がなく、既定のフォントのグリフを使う場合は <see langword="true"/>。</summary>
			public bool IsFallback;
		}

		/// <summary>
		/// グリフの並びの中の範囲を表します。
		/// </summary>
		public struct GlyphRange
		{
			/// <summary>範囲の最初のグリフの位置。</summary>
			public int Start;

			/// <summary>範囲のグリフの数。</summary>
			public int Count;

			/// <summary>最初の位置と数を指定して、範囲を初期化します。</summary>
			/// <param name="start">最初のグリフの位置。</param>
			/// <param name="count">グリフの数。</param>
			public GlyphRange(int start, int count)
			{
				this.Start = start;
				this.Count = count;
			}
		}

		/// <summary>
		/// グリフの描き方の種類を表します。1 回のグリフ ランには同じ種類のグリフだけを並べます。
		/// </summary>
		[Flags]
		public enum GlyphType
		{
			/// <summary>フォントの書体のグリフを、テキストの向きに立てて描きます。</summary>
			None = 0,

			/// <summary>グリフを左へ 90 度倒して描きます（縦書きのテキストで全角の文字を立てる）。</summary>
			Rotated = 1,

			/// <summary><see cref="Rotated"/> の別名です。</summary>
			Sideways = Rotated,

			/// <summary>フォントにない文字の、既定の書体のグリフです。</summary>
			Fallback = 2,

			/// <summary><see cref="Fallback"/> の別名です。</summary>
			Mirrored = Fallback,
		}

		/// <summary>
		/// 1 種類のグリフを並べたグリフ ランの内容を表します。座標はグリフ ランの座標系
		/// （<see cref="GetGlyphRunTransform"/>）です。
		/// </summary>
		public sealed class GlyphRunSource
		{
			/// <summary>グリフの文字（Unicode のコードポイント）。</summary>
			public int[] Chars { get; internal set; }

			/// <summary>書体の中のグリフの番号。</summary>
			public ushort[] Indices { get; internal set; }

			/// <summary>各グリフから次のグリフまでの送り幅（間にある他の種類のグリフと文字間隔を含みます）。</summary>
			public double[] Widths { get; internal set; }

			/// <summary>
			/// 各グリフの位置のずれ（X は送りの向き、Y は上向き）。ずれがなく、グリフが送り幅どおりに続く場合は <see langword="null"/>。
			/// </summary>
			public Point[] Offsets { get; internal set; }

			/// <summary>最初のグリフの原点（ベースライン上）。</summary>
			public Point Origin { get; internal set; }
		}

		/// <summary>
		/// テキストの下線と取り消し線を、断面座標系で表します。
		/// </summary>
		public sealed class LinesSource
		{
			/// <summary>下線を引く場合は <see langword="true"/>。</summary>
			public bool UnderlineIsEnabled { get; internal set; }

			/// <summary>下線の太さ。</summary>
			public double UnderlineThickness { get; internal set; }

			/// <summary>下線（テキスト矩形の始まりから終わりまで）。</summary>
			public Line2D UnderlineLine { get; internal set; }

			/// <summary>取り消し線を引く場合は <see langword="true"/>。</summary>
			public bool StrikethroughIsEnabled { get; internal set; }

			/// <summary>取り消し線の太さ。</summary>
			public double StrikethroughThickness { get; internal set; }

			/// <summary>取り消し線（テキスト矩形の始まりから終わりまで）。</summary>
			public Line2D StrikethroughLine { get; internal set; }
		}

		#endregion

		/// <summary>
		/// テキストの向きを読める向きに直す角度の範囲。この範囲の向きのテキストは半回転させます
		/// （<see cref="RectUtility.AdjustDirection"/> と同じ範囲です）。
		/// </summary>
		public static readonly AngleRange DefaultDirectionAdjustRange = TransformUtility.DefaultDirectionAdjustRange;

		#region グリフ

		/// <summary>文字列のグリフを求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="text">文字列。</param>
		/// <param name="typeface">フォントの書体。</param>
		/// <param name="fbTypeface">フォントにない文字に使う既定の書体。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <returns>グリフを求められた場合は <see langword="true"/>。フォントの書体も既定の書体も見つからない場合は <see langword="false"/>。</returns>
		public static bool GetGlyphs(Font font, string text, out Font.Typefaces typeface, out Font.Typefaces fbTypeface, out Glyph[] glyphs)
		{
			// Both typefaces are handed back to the caller so it can pass their GlyphTypeface
			// objects to the drawing overload.
			typeface = font.GetTypefaces();
			fbTypeface = font.GetDefaultTypefaces();

			var primary = typeface != null ? typeface.GlyphTypeface : null;
			var fallback = fbTypeface != null ? fbTypeface.GlyphTypeface : null;
			// Glyphs can only be produced when at least one typeface is available. Otherwise
			// glyphs is null and the result is false.
			if (primary == null && fallback == null)
			{
				glyphs = null;
				return false;
			}

			var result = new List<Glyph>();
			// Null text becomes an empty string, which gives an empty array and true.
			text = text ?? string.Empty;

			for (var i = 0; i < text.Length; i++)
			{
				int c;
				// A valid surrogate pair becomes one glyph holding the combined code point, and i
				// skips the low half. A lone surrogate becomes a glyph of its own code unit value.
				if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
				{
					c = char.ConvertToUtf32(text[i], text[i + 1]);
					i++;
				}
				else
				{
					c = text[i];
				}

				var glyph = new Glyph { Char = c };
				ushort index;
				// AdvanceWidths are in em, so Width stays independent of the font size until
				// FontUtility scales it.
				if (primary != null && primary.CharacterToGlyphMap.TryGetValue(c, out index))
				{
					glyph.Index = index;
					glyph.Width = primary.AdvanceWidths[index];
				}
				else if (fallback != null)
				{
					// The lookup result is ignored. A character missing from both typefaces gets
					// index 0 and that glyph's width from the default typeface.
					fallback.CharacterToGlyphMap.TryGetValue(c, out index);
					glyph.Index = index;
					glyph.Width = fallback.AdvanceWidths[index];
					glyph.IsFallback = true;
				}
				// When only the primary typeface exists and lacks the character, the glyph is
				// still added, with Index 0, Width 0 and IsFallback false.
				result.Add(glyph);
			}

			glyphs = result.ToArray();
			return true;
		}

		/// <summary>文字列のグリフを求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="text">文字列。</param>
		public static Glyph[] GetGlyphs(Font font, string text)
		{
			Font.Typefaces typeface, fbTypeface;
			Glyph[] glyphs;
			// The typefaces are discarded. Glyphs are null when GetGlyphs returned false.
			GetGlyphs(font, text, out typeface, out fbTypeface, out glyphs);
			return glyphs;
		}

		/// <summary>グリフの並びの範囲を取り出します。</summary>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="range">範囲。<see langword="null"/> ならすべて。</param>
		public static IEnumerable<Glyph> GetGlyphs(IEnumerable<Glyph> glyphs, GlyphRange? range)
		{
			if (!range.HasValue)
				return glyphs;
			// Skip and Take clip a range that runs past the end. A negative start skips nothing.
			return glyphs.Skip(range.Value.Start).Take(range.Value.Count);
		}

		#endregion

		#region 寸法

		/// <summary>グリフの範囲の幅（断面座標系）を求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="range">範囲。<see langword="null"/> ならすべて。</param>
		public static double GetWidth(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
		{
			return FontUtility.GetWidth(font, glyphs, range);
		}

		/// <summary>1 行の高さ（断面座標系）を求めます。</summary>
		/// <param name="font">フォント。</param>
		public static double GetHeight(Font font)
		{
			return FontUtility.GetHeight(font);
		}

		/// <summary>グリフの範囲のテキストの大きさ（断面座標系）を求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="range">範囲。<see langword="null"/> ならすべて。</param>
		public static Vector2 GetTextSize(Font font, IEnumerable<Glyph> glyphs, GlyphRange? range)
		{
			return FontUtility.GetSize(font, glyphs, range);
		}

		/// <summary>テキストの向きの角度のテキストを行列で変換した後の、グリフのテキストの大きさを求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="textAngle">テキストの向きの角度。</param>
		/// <param name="matrix">変換行列。<see langword="null"/> なら変換しません。</param>
		public static Vector2 GetTextSize(Font font, IEnumerable<Glyph> glyphs, double textAngle, Matrix2D? matrix)
		{
			// The font is transformed first, so the size is measured in the matrix's output units
			// for the given text angle.
			return GetTextSize(TransformFont(font, textAngle, matrix), glyphs, null);
		}

		/// <summary>文字列のテキストの大きさ（断面座標系）を求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="text">文字列。</param>
		public static Vector2 GetTextSize(Font font, string text)
		{
			return GetTextSize(font, GetGlyphs(font, text), null);
		}

		/// <summary>
		/// 実際の文字間隔を求めます。均等割り付けのテキストは、配置矩形の幅に広がるように文字間隔を広げます。
		/// </summary>
		/// <param name="font">フォント。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="alignment">配置。</param>
		public static double GetActualSpacing(Font font, IEnumerable<Glyph> glyphs, RotatedRect2D alignmentRect, TextAlignment alignment)
		{
			// Only justification changes the spacing. Every other horizontal alignment keeps the
			// font's own spacing.
			if ((alignment & TextAlignment.HorizontalMask) != TextAlignment.Justification)
				return font.Spacing;

			var count = glyphs.Count();
			// This natural width already includes font.Spacing between the glyphs. For example,
			// with Spacing 1, 5 glyphs, a natural width of 40 and a rectangle 60 wide, the result
			// is 1 + 20 / 4 = 6, and 36 + 4 × 6 fills the 60.
			var natural = FontUtility.GetWidth(font, glyphs, null);
			// The text is never compressed, and one glyph has no gap to widen.
			if (count < 2 || alignmentRect.Size.X <= natural)
				return font.Spacing;
			return font.Spacing + (alignmentRect.Size.X - natural) / (count - 1);
		}

		#endregion

		#region 配置

		static Vector2 ToWorld(RotatedRect2D rect, Vector2 local)
		{
			// A point local to the rectangle is rotated by the rectangle's angle and then moved to
			// its origin.
			var matrix = Matrix2D.Rotation(rect.Angle) * Matrix2D.Translation(rect.Origin);
			local.TransformPoint(matrix);
			return local;
		}

		/// <summary>配置矩形の中の、配置の基準点を求めます。</summary>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="alignment">配置。</param>
		public static Vector2 GetAlignmentOrigin(RotatedRect2D alignmentRect, TextAlignment alignment)
		{
			return RectUtility.GetAlignmentOrigin(alignmentRect, (Alignment)alignment);
		}

		/// <summary>
		/// 配置矩形の中にテキストを置いたテキスト矩形を求めます。均等割り付けのテキストは配置矩形の幅に広げます。
		/// </summary>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="textSize">テキストの大きさ。</param>
		/// <param name="alignment">配置。</param>
		public static RotatedRect2D GetTextRect(RotatedRect2D alignmentRect, Vector2 textSize, TextAlignment alignment)
		{
			var size = textSize;
			// Only a wider alignment rectangle widens the text rectangle. A narrower one keeps the
			// measured width, and the height never changes.
			if ((alignment & TextAlignment.HorizontalMask) == TextAlignment.Justification && alignmentRect.Size.X > textSize.X)
				size.X = alignmentRect.Size.X;

			return RectUtility.GetAlignmentRect(GetAlignmentOrigin(alignmentRect, alignment), size, alignmentRect.Angle, (Alignment)alignment);
		}

		#endregion

		#region 変換

		/// <summary>回転した矩形を行列で変換します。変換した X 軸の向きが新しい角度になり、大きさは正の値に保たれます。</summary>
		/// <param name="rect">矩形。</param>
		/// <param name="matrix">変換行列。</param>
		public static RotatedRect2D Transform(RotatedRect2D rect, Matrix2D matrix)
		{
			var origin = rect.Origin;
			// The two edges are built as vectors so that the matrix's translation only moves the
			// origin.
			var axisX = Vector2.PolarVector(rect.Size.X, rect.Angle);
			var axisY = Vector2.PolarVector(rect.Size.Y, rect.Angle + AngleType.Pi / 2);
			origin.TransformPoint(matrix);
			axisX.TransformVector(matrix);
			axisY.TransformVector(matrix);

			// The new angle follows the transformed X edge. For a zero-width rectangle it is taken
			// from the Y edge turned back by 90 degrees.
			var angle = rect.Size.X != 0 ? axisX.Angle : axisY.Angle - AngleType.Pi / 2;
			var unitX = Vector2.PolarVector(1, angle);
			var unitY = Vector2.PolarVector(1, angle + AngleType.Pi / 2);
			// Both sizes are projections onto the new unit axes. Shear therefore adds nothing to
			// the height, and width is the X edge's length when the angle came from it.
			var width = axisX.X * unitX.X + axisX.Y * unitX.Y;
			var height = axisY.X * unitY.X + axisY.Y * unitY.Y;

			// 鏡映で Y 軸が反転した場合は、反対側の辺を原点にして大きさを正に保つ。
			if (height < 0)
			{
				// A mirror scale(1, -1) on origin (0,0), size (4,2) at angle 0 gives height -2.
				// The origin moves to (0,-2) and the height becomes 2, covering the same area.
				origin += unitY * height;
				height = -height;
			}

			var result = new RotatedRect2D();
			result.Origin = origin;
			result.Size = new Vector2(width, height);
			result.Angle = angle;
			return result;
		}

		/// <summary>回転した矩形を、配置の基準点が変換した基準点に重なるように変換します。</summary>
		/// <param name="rect">配置矩形。</param>
		/// <param name="matrix">変換行列。</param>
		/// <param name="alignment">配置。</param>
		public static RotatedRect2D Transform(RotatedRect2D rect, Matrix2D matrix, TextAlignment alignment)
		{
			// The alignment origin is taken before transforming and then moved as a point.
			var anchor = GetAlignmentOrigin(rect, alignment);
			anchor.TransformPoint(matrix);

			var result = Transform(rect, matrix);
			// Re-anchoring keeps the aligned corner where the matrix sent it, even when the mirror
			// handling above moved the rectangle's origin to the other side.
			result.Origin += anchor - GetAlignmentOrigin(result, alignment);
			return result;
		}

		/// <summary>矩形を行列で変換した範囲を求めます。</summary>
		/// <param name="rect">矩形。</param>
		/// <param name="matrix">変換行列。</param>
		public static Rect2D Transform(Rect2D rect, Matrix2D matrix)
		{
			return rect.GetTransformedBounds(matrix);
		}

		static void GetAxisScales(double textAngle, Matrix2D matrix, out double scaleX, out double scaleY)
		{
			// Unit vectors along and across the text are transformed. Their images give the
			// stretch along the text and the scale across it.
			var axisX = Vector2.PolarVector(1, textAngle);
			var axisY = Vector2.PolarVector(1, textAngle + AngleType.Pi / 2);
			axisX.TransformVector(matrix);
			axisY.TransformVector(matrix);

			// The height scale is the area scale divided by scaleX, which is the part of the
			// transformed Y axis perpendicular to the transformed X axis. A shear sending (0,1) to
			// (1,1) at angle 0 gives 1, not the length √2. If the X axis collapses, the Y axis
			// length is used instead.
			scaleX = axisX.Length;
			// 高さは、変換した X 軸に垂直な成分の長さ。
			scaleY = scaleX != 0 ? System.Math.Abs(axisX.X * axisY.Y - axisX.Y * axisY.X) / scaleX : axisY.Length;
		}

		/// <summary>テキストの向きの角度のフォントの大きさを行列で変換します。</summary>
		/// <param name="size">フォントの大きさ。</param>
		/// <param name="textAngle">テキストの向きの角度。</param>
		/// <param name="matrix">変換行列。<see langword="null"/> なら変換しません。</param>
		public static double TransformFontSize(double size, double textAngle, Matrix2D? matrix)
		{
			if (!matrix.HasValue)
				return size;

			double scaleX, scaleY;
			GetAxisScales(textAngle, matrix.Value, out scaleX, out scaleY);
			// The scale depends on the text angle. Under scale(2,3), size 10 becomes 30 at angle
			// 0, but 20 at 90 degrees, where the cross-text axis is the doubled X.
			return size * scaleY;
		}

		/// <summary>テキストの向きの角度で、行列で変換した後の実際のフォントの大きさを求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="textAngle">テキストの向きの角度。</param>
		/// <param name="matrix">変換行列。<see langword="null"/> なら変換しません。</param>
		public static double GetActualFontSize(Font font, double textAngle, Matrix2D? matrix)
		{
			return TransformFontSize(font.Size, textAngle, matrix);
		}

		/// <summary>
		/// テキストが読める向きを保つように、向きが範囲の中にある配置矩形を半回転させ、配置を反対側に付け替えます
		/// （<see cref="RectUtility.AdjustDirection"/> と同じです）。同じ範囲を覆う矩形のまま、配置の基準点は反対の隅へ移ります。
		/// </summary>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="alignment">配置。均等割り付けは左右を入れ替えても均等割り付けのままです。</param>
		/// <param name="range">半回転させる向きの角度の範囲（<see cref="DefaultDirectionAdjustRange"/> は下向きのテキスト）。</param>
		public static void AdjustDirection(ref RotatedRect2D alignmentRect, ref TextAlignment alignment, AngleRange range)
		{
			// TextAlignment and Alignment are cast back and forth so that RectUtility does the
			// work on the same numeric values.
			var value = (Alignment)alignment;
			RectUtility.AdjustDirection(ref alignmentRect, ref value, range);
			alignment = (TextAlignment)value;
		}

		/// <summary>
		/// 配置矩形と配置を、直角を保って行列で変換します（<see cref="RectUtility.TransformOrthogonally(ref RotatedRect2D, ref Alignment, Matrix2D, DirectionTransformMethod, AngleRange)"/> と同じです）。
		/// 鏡映で裏返った矩形は半回転させて読める向きに戻し、左右の配置を入れ替えます。
		/// </summary>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="alignment">配置。</param>
		/// <param name="matrix">変換行列。</param>
		/// <param name="method">向きの変換方法。<see cref="DirectionTransformMethod.Adjust"/> は変換後に <see cref="AdjustDirection"/> で向きを直し、
		/// <see cref="DirectionTransformMethod.Fix"/> は配置の基準点だけを変換して大きさと角度を保ちます。</param>
		/// <param name="adjustRange">半回転させる向きの角度の範囲。</param>
		public static void Transform(ref RotatedRect2D alignmentRect, ref TextAlignment alignment, Matrix2D matrix, DirectionTransformMethod method, AngleRange adjustRange)
		{
			var value = (Alignment)alignment;
			RectUtility.TransformOrthogonally(ref alignmentRect, ref value, matrix, method, adjustRange);
			alignment = (TextAlignment)value;
		}

		/// <summary>
		/// テキストの向きの角度のフォントを行列で変換します。大きさと行間は高さの倍率で、文字間隔は幅の倍率で変わり、
		/// 幅と高さの倍率の違いは文字の幅の比率に加わります。
		/// </summary>
		/// <param name="font">フォント。</param>
		/// <param name="textAngle">テキストの向きの角度。</param>
		/// <param name="matrix">変換行列。<see langword="null"/> なら変換しません。</param>
		public static Font TransformFont(Font font, double textAngle, Matrix2D? matrix)
		{
			// A null matrix, or one that flattens the height, returns the font unchanged. This
			// also keeps the division by scaleY below from dividing by zero.
			if (!matrix.HasValue)
				return font;

			double scaleX, scaleY;
			GetAxisScales(textAngle, matrix.Value, out scaleX, out scaleY);
			if (scaleY == 0)
				return font;

			var result = font;
			// Take scale(2,3) at angle 0 with size 10, spacing 1 and stretch 1. The result is size
			// 30, spacing 2 and stretch 2/3 before GetOmittedStretch. A 0.5 em glyph then measures
			// 0.5 × 30 × 2/3 = 10, which is its old width of 5 doubled.
			result.Size = font.Size * scaleY;
			result.LineSpacing = font.LineSpacing * scaleY;
			result.Spacing = font.Spacing * scaleX;
			result.Stretch = Font.GetOmittedStretch(font.ActualStretch * scaleX / scaleY);
			return result;
		}

		#endregion

		#region グリフ ラン

		static GlyphTypeface GetPrimaryTypeface(Font font)
		{
			// The font's own typeface is used when found, and otherwise the default one. Its
			// metrics drive the baseline and the box heights.
			var typefaces = font.GetTypefaces() ?? font.GetDefaultTypefaces();
			return typefaces != null ? typefaces.GlyphTypeface : null;
		}

		/// <summary>
		/// グリフ ランの座標系から断面座標系への変換行列を求めます。グリフ ランの座標系は、原点がテキストの始まりのベースライン上にあり、
		/// X がテキストの向き、Y が下向きで、単位は断面の単位（フォントの大きさの em で並べたもの）です。文字の幅の比率は X に掛かります。
		/// </summary>
		/// <param name="font">フォント。</param>
		/// <param name="textRect">テキスト矩形。</param>
		/// <param name="native">デバイスの描画（GDI など）のためなら <see langword="true"/>。座標系は同じです。</param>
		public static Matrix2D GetGlyphRunTransform(Font font, RotatedRect2D textRect, bool native)
		{
			var typeface = GetPrimaryTypeface(font);
			var baseline = typeface != null ? typeface.Baseline : 1.0;
			// Baseline is the em fraction above the baseline, so the remainder is the descent. For
			// example, size 10 with baseline 0.8 puts the baseline 2 units above the text
			// rectangle's bottom edge. With no typeface, the descent is 0.
			var descent = font.Size * (1 - baseline);
			// Applied in order: stretch X and flip Y to point down, lift by the descent, turn by
			// the rectangle's angle, then move to its origin.
			return Matrix2D.Scaling(new Vector2(font.ActualStretch, -1))
				* Matrix2D.Translation(new Vector2(0, descent))
				* Matrix2D.Rotation(textRect.Angle)
				* Matrix2D.Translation(textRect.Origin);
		}

		/// <summary>
		/// グリフの墨付きの範囲を、黒枠の座標系（原点がベースラインの始まり、Y が下向き、単位が em）で求めます。
		/// 横は送り幅と文字間隔の和、縦は書体の上端から下端です。
		/// </summary>
		/// <param name="font">フォント。</param>
		/// <param name="spacing">文字間隔（断面の単位）。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="native">デバイスの描画のためなら <see langword="true"/>。範囲は同じです。</param>
		public static Rect2D GetGlyphRunBlackBox(Font font, double spacing, IEnumerable<Glyph> glyphs, bool native)
		{
			var list = glyphs.ToList();
			var italic = (font.Style & FontStyle.Italic) != 0;
			// Italic glyphs count as 1 em each, and the others use their own advance.
			var width = list.Sum(glyph => italic ? 1.0 : glyph.Width);
			if (list.Count >= 2 && font.Size != 0)
				width += spacing / (font.Size * font.ActualStretch) * (list.Count - 1);

			var typeface = GetPrimaryTypeface(font);
			var ascent = typeface != null ? typeface.Baseline : 1.0;
			var height = typeface != null ? typeface.Height : 1.0;
			// In this Y-down box the top sits at the ascent above the baseline, and the box height
			// is the typeface's line height.
			return new Rect2D(0, -ascent, width, height);
		}

		/// <summary>黒枠の座標系（単位が em）からグリフ ランの座標系への変換行列を求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="native">デバイスの描画のためなら <see langword="true"/>。変換は同じです。</param>
		public static Matrix2D GetGlyphRunBlackBoxTransform(Font font, bool native)
		{
			// Only the size is applied here. The stretch is added later by GetGlyphRunTransform.
			return Matrix2D.Scaling(font.Size);
		}

		/// <summary>縦書きのテキストで立てて描く（全角の）文字なら <see langword="true"/> を返します。</summary>
		static bool IsUprightInVertical(int c)
		{
			// Only the listed code-point ranges and everything from 0x20000 up return true. Any
			// code point below 0x1100, for example, is drawn along the text direction.
			return (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
				|| (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60)
				|| (c >= 0xFFE0 && c <= 0xFFE6) || c >= 0x20000;
		}

		/// <summary>グリフの描き方の種類を求めます。</summary>
		/// <param name="font">フォント。縦書き (<see cref="FontStyle.Vertical"/>) なら全角の文字を倒して描きます。</param>
		/// <param name="glyph">グリフ。</param>
		public static GlyphType GetGlyphType(Font font, Glyph glyph)
		{
			var type = GlyphType.None;
			// Rotation applies only to fonts with the Vertical style. Together with the fallback
			// flag, this gives the four combinations that CreateTextDrawing iterates.
			if ((font.Style & FontStyle.Vertical) != 0 && IsUprightInVertical(glyph.Char))
				type |= GlyphType.Rotated;
			if (glyph.IsFallback)
				type |= GlyphType.Fallback;
			return type;
		}

		/// <summary>グリフの送り幅を、グリフ ランの座標系（文字の幅の比率を掛ける前）で求めます。</summary>
		static double GetRunAdvance(Font font, Glyph glyph)
		{
			var stretch = font.ActualStretch;
			if ((font.Style & FontStyle.Italic) != 0)
				return font.Size * System.Math.Max(stretch, 1.0) / stretch;
			// Once GetGlyphRunTransform multiplies this by the stretch, it equals FontUtility's
			// non-italic width.
			return glyph.Width * font.Size;
		}

		/// <summary>
		/// グリフのうち 1 種類のものを、グリフ ランの座標系（<see cref="GetGlyphRunTransform"/>）に並べた内容を求めます。
		/// 他の種類のグリフの場所は空けておき、均等割り付けのテキストは配置矩形の幅に文字間隔を広げます。
		/// </summary>
		/// <param name="font">フォント。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="range">並べるグリフの範囲。<see langword="null"/> ならすべて。</param>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="alignment">配置。</param>
		/// <param name="type">並べるグリフの種類。</param>
		/// <param name="native">デバイスの描画のためなら <see langword="true"/>。並べ方は同じです。</param>
		/// <returns>グリフ ランの内容。その種類のグリフがない場合は <see langword="null"/>。</returns>
		public static GlyphRunSource GetGlyphRunSource(Font font, Glyph[] glyphs, GlyphRange? range, RotatedRect2D alignmentRect, TextAlignment alignment, GlyphType type, bool native)
		{
			if (glyphs == null || font.Size <= 0)
				return null;

			var list = GetGlyphs(glyphs, range).ToList();
			var stretch = font.ActualStretch;
			// Justification is measured over the glyphs in the range only. The spacing is then
			// divided by the stretch because the run transform multiplies X by it again.
			var spacing = GetActualSpacing(font, list, alignmentRect, alignment);
			var spacingAdvance = stretch != 0 ? spacing / stretch : 0;
			var rotated = (type & GlyphType.Rotated) != 0;

			// 倒したグリフは、テキスト矩形の高さの中央に置く（ベースラインから上へずらす）。
			var typeface = GetPrimaryTypeface(font);
			var baseline = typeface != null ? typeface.Baseline : 1.0;
			// Only rotated glyphs are raised. Size 10 with baseline 0.8 lifts them by 3 units.
			var rotatedOffset = rotated ? (baseline - 0.5) * font.Size : 0;

			var chars = new List<int>();
			var indices = new List<ushort>();
			var positions = new List<double>();
			var lastAdvance = 0.0;
			var contiguous = true;
			var x = 0.0;
			for (var i = 0; i < list.Count; i++)
			{
				// Every glyph advances x, whatever its type, so glyphs of other types leave gaps
				// in this run.
				var advance = GetRunAdvance(font, list[i]) + spacingAdvance;
				if (GetGlyphType(font, list[i]) == type)
				{
					// A matched glyph that does not start where the previous matched one ended
					// means other types lie in between.
					if (positions.Count > 0 && positions[positions.Count - 1] + lastAdvance != x)
						contiguous = false;
					chars.Add(list[i].Char);
					indices.Add(list[i].Index);
					positions.Add(x);
					lastAdvance = advance;
				}
				x += advance;
			}

			if (positions.Count == 0)
				return null;

			var widths = new double[positions.Count];
			for (var k = 0; k < widths.Length; k++)
				widths[k] = k + 1 < widths.Length ? positions[k + 1] - positions[k] : lastAdvance;

			var source = new GlyphRunSource();
			source.Chars = chars.ToArray();
			source.Indices = indices.ToArray();
			source.Widths = widths;
			// The run starts at its first glyph's position on the baseline, and later positions
			// follow from Widths.
			source.Origin = new Point(positions[0], 0);

			// 書体の送り幅どおりに続かない並び（間に他の種類がある、文字間隔がある、斜体の一定の幅、倒したグリフ）は、
			// 1 文字ずつ置けるようにずれを持たせる。
			var natural = contiguous && spacingAdvance == 0 && (font.Style & FontStyle.Italic) == 0 && !rotated;
			if (!natural)
				source.Offsets = Enumerable.Repeat(new Point(0, rotatedOffset), widths.Length).ToArray();
			return source;
		}

		/// <summary>テキストの下線と取り消し線を、書体の寸法から断面座標系で求めます。</summary>
		/// <param name="font">フォント。</param>
		/// <param name="typeface">書体。<see langword="null"/> なら一般的な寸法を使います。</param>
		/// <param name="textRect">テキスト矩形。</param>
		/// <returns>線。フォントに下線も取り消し線もない場合は <see langword="null"/>。</returns>
		public static LinesSource GetLinesSource(Font font, GlyphTypeface typeface, RotatedRect2D textRect)
		{
			var underline = (font.Style & FontStyle.Underline) != 0;
			var strikethrough = (font.Style & FontStyle.Strikethrough) != 0;
			if (!underline && !strikethrough)
				return null;

			var baseline = typeface != null ? typeface.Baseline : 1.0;
			// This uses the same descent rule as GetGlyphRunTransform, so the lines line up with
			// the drawn baseline.
			var descent = font.Size * (1 - baseline);
			var widthVector = Vector2.PolarVector(textRect.Size.X, textRect.Angle);

			var source = new LinesSource();
			if (underline)
			{
				// The position is in em relative to the baseline, with negative values below it.
				// Size 10, baseline 0.8 and position -0.1 put the underline 1 unit above the
				// rectangle's bottom. The defaults are used when the typeface is null.
				var position = typeface != null ? typeface.UnderlinePosition : -0.1;
				source.UnderlineIsEnabled = true;
				source.UnderlineThickness = (typeface != null ? typeface.UnderlineThickness : 0.05) * font.Size;
				// Each line starts at the text rectangle's starting side and runs its full width
				// along the text angle.
				source.UnderlineLine = new Line2D(ToWorld(textRect, new Vector2(0, descent + position * font.Size)), widthVector);
			}
			if (strikethrough)
			{
				var position = typeface != null ? typeface.StrikethroughPosition : 0.3;
				source.StrikethroughIsEnabled = true;
				source.StrikethroughThickness = (typeface != null ? typeface.StrikethroughThickness : 0.05) * font.Size;
				source.StrikethroughLine = new Line2D(ToWorld(textRect, new Vector2(0, descent + position * font.Size)), widthVector);
			}
			return source;
		}

		#endregion

		#region 描画

		/// <summary>
		/// テキストの描画を作ります。背景はテキスト矩形を塗り、前景はグリフをテキスト矩形の中に描きます（断面座標系）。
		/// </summary>
		/// <param name="bgBrush">背景のブラシ。<see langword="null"/> なら背景を描きません。</param>
		/// <param name="fgBrush">文字のブラシ。<see langword="null"/> なら文字を描きません。</param>
		/// <param name="font">フォント。</param>
		/// <param name="typeface">フォントの書体。</param>
		/// <param name="fbTypeface">フォントにない文字に使う既定の書体。</param>
		/// <param name="glyphs">グリフの並び。</param>
		/// <param name="range">描くグリフの範囲。<see langword="null"/> ならすべて。</param>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="textRect">テキスト矩形。</param>
		/// <param name="alignment">配置。</param>
		/// <returns>描画。描くものがない場合は <see langword="null"/>。</returns>
		public static Drawing CreateTextDrawing(Brush bgBrush, Brush fgBrush, Font font, GlyphTypeface typeface, GlyphTypeface fbTypeface, IEnumerable<Glyph> glyphs, GlyphRange? range, RotatedRect2D alignmentRect, RotatedRect2D textRect, TextAlignment alignment)
		{
			var group = new DrawingGroup();

			if (bgBrush != null)
			{
				group.Children.Add(new GeometryDrawing(bgBrush, null, textRect.GetWindowsGeometry()));
			}

			// The glyphs are turned into an array once, because GetGlyphRunSource may be called up
			// to four times with it.
			var glyphArray = glyphs != null ? glyphs.ToArray() : null;
			if (fgBrush != null && glyphArray != null && font.Size > 0)
			{
				// グリフはグリフ ランの座標系（Y 下向き、原点はベースラインの始まり）で、種類ごとに並べる。
				var runs = new DrawingGroup { Transform = new MatrixTransform((Matrix)GetGlyphRunTransform(font, textRect, false)) };
				// These four values are every result GetGlyphType can give, so each glyph in the
				// range falls into exactly one of these runs.
				var types = new[] { GlyphType.None, GlyphType.Rotated, GlyphType.Fallback, GlyphType.Rotated | GlyphType.Fallback };
				foreach (var type in types)
				{
					var glyphTypeface = (type & GlyphType.Fallback) != 0 ? fbTypeface : typeface;
					// Glyphs whose typeface is missing are left out. Glyphs of this type appear in
					// the run only when GetGlyphRunSource returns a source.
					var source = glyphTypeface != null ? GetGlyphRunSource(font, glyphArray, range, alignmentRect, alignment, type, false) : null;
					if (source == null)
						continue;

					// Rotated runs are drawn sideways at the font's em size, with bidi level 0 and
					// no character or cluster data.
					var run = new GlyphRun(glyphTypeface, 0, (type & GlyphType.Rotated) != 0, font.Size, source.Indices, source.Origin, source.Widths,
						source.Offsets, null, null, null, null, null);
					runs.Children.Add(new GlyphRunDrawing(fgBrush, run));
				}
				if (runs.Children.Count > 0)
					group.Children.Add(runs);
			}

			// Nothing to draw gives null. Otherwise the group is frozen before it is returned,
			// which makes it read-only.
			if (group.Children.Count == 0)
				return null;
			group.Freeze();
			return group;
		}

		/// <summary>
		/// 文字列のテキストの描画を作ります（1 行）。フォントに文字がない場合は既定の書体のグリフを使います。
		/// </summary>
		/// <param name="bgBrush">背景のブラシ。<see langword="null"/> なら背景を描きません。</param>
		/// <param name="fgBrush">文字のブラシ。<see langword="null"/> なら文字を描きません。</param>
		/// <param name="font">フォント。</param>
		/// <param name="text">文字列。</param>
		/// <param name="alignmentRect">配置矩形。</param>
		/// <param name="textRect">テキスト矩形。</param>
		/// <param name="alignment">配置。</param>
		/// <returns>描画。描くものがない場合は <see langword="null"/>。</returns>
		public static Drawing CreateTextDrawing(Brush bgBrush, Brush fgBrush, Font font, string text, RotatedRect2D alignmentRect, RotatedRect2D textRect, TextAlignment alignment)
		{
			// Empty text can still draw the background. Only when both parts are dropped is null
			// returned.
			if (string.IsNullOrEmpty(text))
				fgBrush = null;
			if (bgBrush == null && fgBrush == null)
				return null;

			Font.Typefaces typeface = null, fbTypeface = null;
			Glyph[] glyphs = null;
			// If no typeface is found, only the foreground is dropped, and the background is still
			// drawn.
			if (fgBrush != null && !GetGlyphs(font, text, out typeface, out fbTypeface, out glyphs))
				fgBrush = null;

			return CreateTextDrawing(bgBrush, fgBrush, font, typeface != null ? typeface.GlyphTypeface : null, fbTypeface != null ? fbTypeface.GlyphTypeface : null,
				glyphs, null, alignmentRect, textRect, alignment);
		}

		#endregion
	}
}
