/*
 * Holds a text label's font, string, alignment and rotated placement rectangle, and turns them
 * into measured rectangles, bounds, draw fragments for Direct3D11, GDI, WPF and Direct2D1
 * contexts, XML data, tracker handles and information entries. Layout flows through GetRects. It
 * takes the section matrix from an OperationElementModifier and applies it to a copy of the
 * alignment rectangle, or applies only the upward-direction adjustment, and then fits the measured
 * text into that rectangle. Glyphs, a text-size cache and a WPF fragment resource are built lazily
 * into private fields and kept until DisposeResource drops them. Translate, Transform and Track
 * call DisposeResource with a null context after changing the geometry. Because the type is a
 * mutable struct, these caches live only in whichever copy a method is called on.
 */
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 文字画像要素の詳細を表します。
	/// </summary>
	public struct Text2DElementComponent
	{
		/// <summary>
		/// Glyph resource that GetGlyphsResource builds from Font and Text on first use; null means
		/// not built yet or dropped by DisposeResource, and assigning Font or Text directly does
		/// not rebuild it.
		/// </summary>
		private GlyphsElementResource glyphs;
		/// <summary>
		/// 直前に計算した文字列のサイズが有効かどうかを表します。
		/// </summary>
		private bool isPreviousAlignmentRectAvailable;
		/// <summary>
		/// 直前に計算した文字列のサイズを表します。
		/// </summary>
		private Vector2 previousAlignmentRectSize;

		/// <summary>
		/// Windows Presentation Foundation を用いた描画の処理単位を表します。
		/// </summary>
		private Text2DElementDrawFragmentResourceWpf2D fragmentResource;

		/// <summary>
		/// フォントを取得又は設定します。
		/// </summary>
		public Font Font;

		/// <summary>
		/// 文字列を取得又は設定します。
		/// </summary>
		public string Text;

		/// <summary>
		/// 文字列のアライメントを取得又は設定します。
		/// </summary>
		public TextAlignment Alignment;

		/// <summary>
		/// 配置矩形を取得又は設定します。
		/// </summary>
		public RotatedRect2D AlignmentRect;

		/// <summary>
		/// 誤差値<see cref="AngleRange.Epsilon"/>該当の微小回転でも必ず方向制御を行うかどうかを示す値を取得又は設定します。
		/// </summary>
		public bool DrawsForciblyUpward;

		/// <summary>
		/// Measures the text fresh under an optional section matrix, bypassing the size cache; a
		/// null glyph array yields Vector2.Zero.
		/// </summary>
		private Vector2 ActuallyGetTextSize(Matrix2D? secondaryMatrix)
		{
			// Fetching glyphs builds the glyph resource if it is missing, so measuring can also
			// allocate it.
			var glyphs = GetGlyphs();

			if (glyphs == null) {
				return Vector2.Zero;
			}

			return TextUtility.GetTextSize(this.Font, glyphs, this.AlignmentRect.Angle, secondaryMatrix);
		}

		private Vector2 ActuallyGetTextSize(OperationElementModifier modifier)
		{
			var glyphs = GetGlyphs();

			if (glyphs == null) {
				return Vector2.Zero;
			}

			// Same measurement as the matrix overload, with the matrix taken from the modifier's
			// element-to-section transform.
			var m = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			return TextUtility.GetTextSize(this.Font, glyphs, this.AlignmentRect.Angle, m);
		}

		/// <summary>
		/// Caches the size only when the modifier yields no element-to-section matrix; with a
		/// matrix the size can change with scaling, so it is measured on every call and the cache
		/// is neither read nor written.
		/// </summary>
		private Vector2 GetCachedTextSize(OperationElementModifier modifier)
		{
			if (OperationElementModifier.GetElementToSectionMatrix2D(modifier).HasValue) {
				return ActuallyGetTextSize(modifier);
			}

			// The cached size is returned until DisposeResource clears the flag; changing Font,
			// Text or AlignmentRect by direct assignment does not reset it.
			if (this.isPreviousAlignmentRectAvailable) {
				return this.previousAlignmentRectSize;
			}

			// Both writes land in this struct instance, so a call made through a copy leaves the
			// original's cache empty.
			this.isPreviousAlignmentRectAvailable = true;

			this.previousAlignmentRectSize = ActuallyGetTextSize(modifier);

			return this.previousAlignmentRectSize;
		}

		private void SetPreviousAlignmentRectSizeUnavailable(bool dummy)
		{
			// Only the flag is cleared; the old size stays in the field but is not read while the
			// flag is false.
			this.isPreviousAlignmentRectAvailable = false;
		}

		/// <summary>
		/// 文字列のサイズを取得します。
		/// </summary>
		public Vector2 GetTextSize(OperationElementModifier modifier)
		{
			return GetCachedTextSize(modifier);
		}

		/// <summary>
		/// 文字列のサイズを取得します。
		/// </summary>
		public Vector2 GetTextSize()
		{
			return GetCachedTextSize(null);
		}

		/// <summary>
		/// 文字列の表示矩形を取得します。
		/// </summary>
		public RotatedRect2D GetTextRect(OperationElementModifier modifier, RotatedRect2D alignmentRect,
			TextAlignment alignment)
		{
			// The size comes through the cache path, but the rectangle and alignment are the
			// caller's, so the text is fitted to whatever rectangle is passed, not necessarily
			// AlignmentRect.
			var size = GetTextSize(modifier);

			return TextUtility.GetTextRect(alignmentRect, size, alignment);
		}

		/// <summary>
		/// 文字列の表示矩形を取得します。
		/// </summary>
		public RotatedRect2D GetTextRect(OperationElementModifier modifier, RotatedRect2D alignmentRect)
		{
			return GetTextRect(modifier, alignmentRect, this.Alignment);
		}

		/// <summary>
		/// 要素の表示矩形を取得します。
		/// </summary>
		public RotatedRect2D GetTextRect(OperationElementModifier modifier)
		{
			return GetTextRect(modifier, this.AlignmentRect, this.Alignment);
		}

		/// <summary>
		/// 要素の表示矩形を取得します。
		/// </summary>
		public RotatedRect2D GetTextRect()
		{
			return GetTextRect(null, this.AlignmentRect, this.Alignment);
		}

		/// <summary>
		/// 文字列の表示矩形を取得します。
		/// </summary>
		[Obsolete]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RotatedRect2D GetTextRect(RotatedRect2D alignmentRect, TextAlignment alignment)
		{
			return GetTextRect(null, alignmentRect, alignment);
		}

		/// <summary>
		/// 文字列の表示矩形を取得します。
		/// </summary>
		[Obsolete]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RotatedRect2D GetTextRect(RotatedRect2D alignmentRect)
		{
			return GetTextRect(null, alignmentRect, this.Alignment);
		}

		/// <summary>
		/// 文字列の方向矩形、表示矩形を取得します。
		/// </summary>
		private void GetRects(Matrix2D? secondaryMatrix, out RotatedRect2D alignmentRect, out RotatedRect2D textRect)
		{
			// Works on local copies of AlignmentRect and Alignment, so the transform or upward
			// adjustment changes only the returned rectangles and never the stored fields.
			alignmentRect = this.AlignmentRect;
			var alignment = this.Alignment;

			// With a matrix, DrawsForciblyUpward selects the Adjust method over Normal; without
			// one, the direction adjustment runs only when DrawsForciblyUpward is set, and
			// otherwise the rectangle is used unchanged.
			if (secondaryMatrix.HasValue) {
				// OrganzizerControlに登録されている変換を適用する。

				TextUtility.Transform(ref alignmentRect, ref alignment, secondaryMatrix.Value,
					this.DrawsForciblyUpward ? DirectionTransformMethod.Adjust : DirectionTransformMethod.Normal,
					TextUtility.DefaultDirectionAdjustRange);
			}
			else {
				// OrganizerControlに登録されている変換の影響を考慮せずに下向き防止設定を適用する。

				if (this.DrawsForciblyUpward) {
					TextUtility.AdjustDirection(ref alignmentRect, ref alignment, TextUtility.DefaultDirectionAdjustRange);
				}
			}

			// サイズはスケーリング等により変化し得るので、現在の値を取得する。
			var size = ActuallyGetTextSize(secondaryMatrix);
			// The text rect is fitted using the alignment as updated by Transform or
			// AdjustDirection, not the stored Alignment.
			textRect = TextUtility.GetTextRect(alignmentRect, size, alignment);
		}

		/// <summary>
		/// 文字列の方向矩形、表示矩形を取得します。
		/// </summary>
		private void GetRects(OperationElementModifier modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect)
		{
			// Same steps as the matrix overload, with two differences: the matrix comes from the
			// modifier, where a null modifier means no matrix, and the size goes through
			// GetTextRect, so without a matrix it may come from the cache.
			alignmentRect = this.AlignmentRect;
			var alignment = this.Alignment;
			var secondaryMatrix = (modifier == null) ? null : OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			if (secondaryMatrix.HasValue) {
				// OrganzizerControlに登録されている変換を適用する。

				TextUtility.Transform(ref alignmentRect, ref alignment, secondaryMatrix.Value,
					this.DrawsForciblyUpward ? DirectionTransformMethod.Adjust : DirectionTransformMethod.Normal,
					TextUtility.DefaultDirectionAdjustRange);
			}
			else {
				// OrganizerControlに登録されている変換の影響を考慮せずに下向き防止設定を適用する。

				if (this.DrawsForciblyUpward) {
					TextUtility.AdjustDirection(ref alignmentRect, ref alignment, TextUtility.DefaultDirectionAdjustRange);
				}
			}

			textRect = GetTextRect(modifier, alignmentRect, alignment);
		}

		/// <summary>
		/// <see cref="Font.Size"/>の、文字の大きさが安定した最小のピクセル値を取得します。
		/// </summary>
		[Obsolete("TextUtility.GetActualFontSize")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double GetActualFontSize(Matrix2D? matrix)
		{
			return TextUtility.GetActualFontSize(this.Font, this.AlignmentRect.Angle, matrix);
		}

		/// <summary>
		/// 文字列の表示矩形を取得します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("AddTrackers")]
		public RotatedRect2D GetTextRect(Matrix2D? matrix, double actFontSize,
			RotatedRect2D alignmentRect, TextAlignment alignment)
		{
			// Measures fresh under the given matrix rather than through the cache.
			var size = ActuallyGetTextSize(matrix);

			return TextUtility.GetTextRect(alignmentRect, size, alignment);
		}

		/// <summary>
		/// <see cref="Text"/>をもとに<see cref="Glyph"/>の配列を作成して取得します。
		/// </summary>
		private GlyphsElementResource GetGlyphsResource()
		{
			// The loop body runs at most once. An existing resource is returned as is; otherwise a
			// new one is built from the current Font and Text and stored for later calls.
			while (true) {
				if (this.glyphs != null) {
					break;
				}

				this.glyphs = new GlyphsElementResource(this.Font, this.Text);
				break;
			}

			return this.glyphs;
		}

		private void SetGlyphsUnavailable(bool dummy)
		{
			// Dropping the reference makes the next GetGlyphsResource rebuild the glyphs from the
			// current Font and Text.
			while (true) {
				if (this.glyphs != null) {
					this.glyphs = null;
					break;
				}
				break;
			}
		}

		/// <summary>
		/// <see cref="Text"/>から<see cref="Glyph"/>の配列を作成して取得します。
		/// </summary>
		public TextUtility.Glyph[] GetGlyphs()
		{
			var glyphsResource = GetGlyphsResource();

			return glyphsResource.Glyphs;
		}

		private void GetColorsWithRegardingStyle(ElementDrawContext2D context, Color color, out Color outlineColor, out Color fillColor)
		{
			var view = context.View;

			// The outline uses the view's enabled background color only when the font style has
			// the Background flag, and otherwise it is transparent. Fill is transparent for null
			// or empty text, and otherwise it is the given color. A transparent result later
			// switches that part off through its zero alpha.
			outlineColor = ((this.Font.Style & FontStyle.Background) != 0)
				? view.EnabledBackground.Color : Colors.Transparent;
			fillColor = String.IsNullOrEmpty(this.Text) ? Colors.Transparent : color;
		}

		private Font GetEffectiveFont(OperationElementModifier modifier)
		{
			return BaseText2DElement.TransformFontForSection(modifier, this.Font, this.AlignmentRect.Angle);
		}

		/// <summary>
		/// 要素を Direct3D11 を用いて描画します。
		/// </summary>
		public void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier, ElementStates states, Color color, bool separateDraw)
		{
			// The Direct3D11 context is used through its ElementDrawContext2D view for the colors
			// and the draw condition.
			var context2D = context as ElementDrawContext2D;
			GetColorsWithRegardingStyle(context2D, color, out Color outlineColor, out Color fillColor);

			// Zero alpha turns a part off; for example, non-empty text without the Background
			// style draws only a fill.
			var drawsPath = outlineColor.A != 0;
			var drawsFill = fillColor.A != 0;

			// Returns before any rectangle or glyph work when neither outline nor fill would show.
			if (!drawsPath && !drawsFill) {
				return;
			}

			// In separate drawing the outline is emitted only in the High pass and the fill only
			// in the Normal pass; a pass in which both end up transparent adds no fragment.
			if (separateDraw) {
				if ((context2D.Condition & ElementDrawCondition2D.High) == 0) {
					outlineColor.A = 0;
				}

				if ((context2D.Condition & ElementDrawCondition2D.Normal) == 0) {
					fillColor.A = 0;
				}

				if (outlineColor.A == 0 && fillColor.A == 0) {
					return;
				}
			}

			// The font is transformed for the section using the stored, unadjusted AlignmentRect
			// angle.
			var font = GetEffectiveFont(modifier);

			// The rectangles carry the section transform and upward adjustment, while the fragment
			// below receives the stored Alignment.
			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

			// Creating the fragment forces the glyph resource to exist, and the fragment receives
			// the resource held in glyphs.
			var glyphsResource = GetGlyphsResource();
			var tfrdd = new TextElementDrawFragmentDirect3D112D(glyphsResource, outlineColor, fillColor, font, this.Alignment,
				alignmentRect, textRect);

			context.AddFragment(tfrdd);
		}

		/// <summary>
		/// 要素を Direct3D11 を用いて描画します。
		/// </summary>
		public void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier, ElementStates states, bool separateDraw)
		{
			// The context resolves the pen color from states and Font.PenColor, and the color
			// overload then does the drawing.
			var color = context.GetPenColor(states, null, null, this.Font.PenColor);

			Draw(context, modifier, states, color, separateDraw);
		}

		private bool CanSkip(ElementDrawContextGdi2D context, OperationElementModifier modifier, bool drawsPath, bool drawsFill, bool separateDraw)
		{
			// Returns false when the context needs no render update, so the caller draws normally.
			// When an update is needed, this call never draws. It either reports bounds to
			// UpdateRender, or reports nothing at all in a separate-draw pass without High.
			if (!context.NeedsUpdateRender()) {
				return false;
			}

			if (separateDraw && (context.Condition & ElementDrawCondition2D.High) == 0) {
				return true;
			}

			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

			var bounds = Rect2D.Empty;

			// For the outline, the bounds of the whole alignment rectangle are reported.
			if (drawsPath) {
				bounds.Unite(alignmentRect.Bounds);
			}

			if (drawsFill) {
				/*
				 * 控えめに余白を付ける。
				 * 斜体の文字列の場合、AlignmentRectに収まっても見た目が切れてしまうので。
				 * 拡大してもあまり影響ない分は
				 * 算出方法を変えないようにする。
				 */
				var size = textRect.Size.Y;

				// Worked example: a text rect 24 high is inflated by 4 and 3 (24/6 and 24/8), so
				// the margin grows with the text height.
				textRect.Inflate(size / 6d, size / 8d);

				bounds.Unite(textRect.Bounds);
			}

			// The caller returns earlier when both flags are false, so at least one rectangle has
			// been united into bounds here.
			context.UpdateRender(bounds);

			return true;
		}

		/// <summary>
		/// <see cref="ElementDrawContextGdi2D"/>による文字画像要素の描画処理を行います。
		/// </summary>
		public void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier,
			ElementStates states, Color color, bool separateDraw)
		{
			var context2D = context as ElementDrawContext2D;
			// Same color and pass logic as the Direct3D11 path, but CanSkip is checked first so
			// that render-update requests report bounds instead of adding a fragment.
			GetColorsWithRegardingStyle(context2D, color, out Color outlineColor, out Color fillColor);

			var drawsPath = outlineColor.A != 0;
			var drawsFill = fillColor.A != 0;

			if (!drawsPath && !drawsFill) {
				return;
			}

			// A separate-draw pass without High returns inside CanSkip during render updates,
			// before the per-pass alpha clearing below runs.
			if (CanSkip(context, modifier, drawsPath, drawsFill, separateDraw)) {
				return;
			}

			if (separateDraw) {
				if ((context.Condition & ElementDrawCondition2D.High) == 0) {
					outlineColor.A = 0;
				}

				if ((context.Condition & ElementDrawCondition2D.Normal) == 0) {
					fillColor.A = 0;
				}

				if (outlineColor.A == 0 && fillColor.A == 0) {
					return;
				}
			}

			var font = GetEffectiveFont(modifier);

			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

			var glyphsResource = GetGlyphsResource();
			var tfgd = new TextElementDrawFragmentGdi2D(glyphsResource, outlineColor, fillColor, font, this.Alignment,
				alignmentRect, textRect);

			context.AddFragment(tfgd);
		}

		/// <summary>
		/// <see cref="ElementDrawContextGdi2D"/>による文字画像要素の描画処理を行います。
		/// </summary>
		public void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier,
			ElementStates states, bool separateDraw)
		{
			var color = context.GetPenColor(states, null, null, this.Font.PenColor);

			Draw(context, modifier, states, color, separateDraw);
		}

		/// <summary>
		/// <see cref="ElementDrawContextGdi2D"/>による文字画像要素の描画処理を行います。
		/// 廃止の予定はありませんが、<see cref="ElementDrawContextGdi2D.VisualReferenceMatrix"/>の代わりに<see cref="OperationElementModifier"/>を使用するようお勧めします。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Draw(ElementDrawContextGdi2D,OperationElementModifier,ElementStates,Color,bool)")]
		public void Draw(ElementDrawContextGdi2D context, ElementStates states, Color color, Matrix2D? matrix,
			bool separateDraw)
		{
			// Wraps the raw matrix as a local-to-world MatrixPair2D in a new
			// OperationElementModifier; a null matrix gives a modifier with no pair.
			var pair = matrix.HasValue
				? new MatrixPair2D?(MatrixPair2D.FromLocalToWorld(matrix.Value))
				: null;
			var modifier = new OperationElementModifier(null, pair, false);

			Draw(context, modifier, states, color, separateDraw);
		}

		/// <summary>
		/// <see cref="ElementDrawContextGdi2D"/>による文字画像要素の描画処理を行います。
		/// 廃止の予定はありませんが、<see cref="ElementDrawContextGdi2D.VisualReferenceMatrix"/>の代わりに<see cref="OperationElementModifier"/>を使用するようお勧めします。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Draw(ElementDrawContextGdi2D,OperationElementModifier,ElementStates,bool)")]
		public void Draw(ElementDrawContextGdi2D context, ElementStates states, Matrix2D? matrix,
			bool separateDraw)
		{
			var pair = matrix.HasValue
				? new MatrixPair2D?(MatrixPair2D.FromLocalToWorld(matrix.Value))
				: null;
			var modifier = new OperationElementModifier(null, pair, false);

			Draw(context, modifier, states, separateDraw);
		}

		private void SetFragmentResourceUnavailable(bool dummy)
		{
			// Dropping the reference makes the next WPF Draw create a fresh
			// Text2DElementDrawFragmentResourceWpf2D.
			this.fragmentResource = null;
		}

		private bool CanSkip(ElementDrawContextWpf2D context, OperationElementModifier modifier, bool drawsPath, bool drawsFill, bool separateDraw)
		{
			// Same decision as the GDI CanSkip, made against the WPF context.
			if (!context.NeedsUpdateRender()) {
				return false;
			}

			if (separateDraw && (context.Condition & ElementDrawCondition2D.High) == 0) {
				return true;
			}

			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

			var bounds = Rect2D.Empty;

			if (drawsPath) {
				bounds.Unite(alignmentRect.Bounds);
			}

			if (drawsFill) {
				/*
				 * 控えめに余白を付ける。
				 * 斜体の文字列の場合、AlignmentRectに収まっても見た目が切れてしまうので。
				 * 拡大してもあまり影響ない分は
				 * 算出方法を変えないようにする。
				 */
				var size = textRect.Size.Y;

				textRect.Inflate(size / 6d, size / 8d);

				bounds.Unite(textRect.Bounds);
			}

			context.UpdateRender(bounds);

			return true;
		}

		/// <summary>
		/// <see cref="ElementDrawContextWpf2D"/>による文字画像要素の描画処理を行います。
		/// </summary>
		public void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier,
			Color color, bool separateDraw)
		{
			var context2D = context as ElementDrawContext2D;
			// Same flow as the GDI path; this overload takes a ready color, and the states
			// overload below resolves it.
			GetColorsWithRegardingStyle(context2D, color, out Color outlineColor, out Color fillColor);

			var drawsPath = outlineColor.A != 0;
			var drawsFill = fillColor.A != 0;

			if (!drawsPath && !drawsFill) {
				return;
			}

			if (CanSkip(context, modifier, drawsPath, drawsFill, separateDraw)) {
				return;
			}

			if (separateDraw) {
				if ((context.Condition & ElementDrawCondition2D.High) == 0) {
					outlineColor.A = 0;
				}

				if ((context.Condition & ElementDrawCondition2D.Normal) == 0) {
					fillColor.A = 0;
				}

				if (outlineColor.A == 0 && fillColor.A == 0) {
					return;
				}
			}

			var font = GetEffectiveFont(modifier);

			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

			// The WPF fragment resource is created once and reused across later WPF draws until
			// DisposeResource matches RenderTargetWpf2D.
			if (this.fragmentResource == null) {
				this.fragmentResource = new Text2DElementDrawFragmentResourceWpf2D();
			}

			var glyphsResource = GetGlyphsResource();
			var tfwd = new TextElementDrawFragmentWpf2D(this.fragmentResource, glyphsResource, outlineColor, fillColor, font, this.Alignment,
				alignmentRect, textRect);

			context.AddFragment(tfwd);
		}

		/// <summary>
		/// <see cref="ElementDrawContextWpf2D"/>による文字画像要素の描画処理を行います。
		/// </summary>
		public void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier,
			ElementStates states, bool separateDraw)
		{
			// Here states serve only to pick the pen color.
			var color = context.GetPenColor(states, null, null, this.Font.PenColor);

			Draw(context, modifier, color, separateDraw);
		}

		/// <summary>
		/// <see cref="ElementDrawContextWpf2D"/>による文字画像要素の描画処理を行います。
		/// 廃止の予定はありませんが、<see cref="ElementDrawContextWpf2D.VisualReferenceMatrix"/>の代わりに<see cref="OperationElementModifier"/>を使用するようお勧めします。
		/// </summary>
		[Obsolete("Draw(ElementDrawContextWpf2D,OperationElementModifier,ElementStates,Color,bool)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Draw(ElementDrawContextWpf2D context, Color color, Matrix2D? matrix,
			bool separateDraw)
		{
			var pair = matrix.HasValue
				? new MatrixPair2D?(MatrixPair2D.FromLocalToWorld(matrix.Value))
				: null;
			// Same matrix wrapping as the other obsolete overloads, forwarding to the states
			// overload.
			var modifier = new OperationElementModifier(null, pair, false);

			Draw(context, modifier, color, separateDraw);
		}

		/// <summary>
		/// <see cref="ElementDrawContextWpf2D"/>による文字画像要素の描画処理を行います。
		/// 廃止の予定はありませんが、<see cref="ElementDrawContextWpf2D.VisualReferenceMatrix"/>の代わりに<see cref="OperationElementModifier"/>を使用するようお勧めします。
		/// </summary>
		[Obsolete("Draw(ElementDrawContextWpf2D,OperationElementModifier,ElementStates,bool)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Draw(ElementDrawContextWpf2D context, ElementStates states, Matrix2D? matrix,
			bool separateDraw)
		{
			var pair = matrix.HasValue
				? new MatrixPair2D?(MatrixPair2D.FromLocalToWorld(matrix.Value))
				: null;
			var modifier = new OperationElementModifier(null, pair, false);

			Draw(context, modifier, states, separateDraw);
		}

		/// <summary>
		/// <see cref="Font"/>, <see cref="Text"/>, <see cref="Alignment"/>, <see cref="AlignmentRect"/>,
		/// <see cref="DrawsForciblyUpward"/>を指定して
		/// <see cref="Text2DElementComponent"/>構造体のインスタンスを初期化します。
		/// </summary>
		private Text2DElementComponent(Font font, string text, TextAlignment alignment, RotatedRect2D alignmentRect,
			bool drawsForciblyUpward)
		{
			// Sets the public settings, starts every cache empty and marks the cached size as
			// unavailable.
			this.Font = font; this.Text = text; this.Alignment = alignment; this.AlignmentRect = alignmentRect;
			this.DrawsForciblyUpward = drawsForciblyUpward;

			this.glyphs = null;
			this.isPreviousAlignmentRectAvailable = false;
			this.previousAlignmentRectSize = Vector2.Zero;
			this.fragmentResource = null;
		}

		/// <summary>
		/// <see cref="Text2DElementComponent"/>構造体のインスタンスの複製を生成します。
		/// </summary>
		public Text2DElementComponent Clone()
		{
			// Copies only Font, Text, Alignment, AlignmentRect and DrawsForciblyUpward; glyphs,
			// the size cache and the WPF resource start empty unless CloneResource carries them
			// over.
			return new Text2DElementComponent(this.Font, this.Text, this.Alignment, this.AlignmentRect, this.DrawsForciblyUpward);
		}

		/// <summary>
		/// <see cref="source"/>引数から<see cref="Text2DElementComponent"/>構造体の
		/// リソースのコピーを作成します。
		/// </summary>
		public void CloneResource(Text2DElementComponent source)
		{
			// Takes over source's glyph resource, size cache and WPF fragment resource without
			// rebuilding them, so the caches reflect source's Font and Text rather than
			// necessarily this instance's.
			this.glyphs = source.glyphs;
			this.isPreviousAlignmentRectAvailable = source.isPreviousAlignmentRectAvailable;
			this.previousAlignmentRectSize = source.previousAlignmentRectSize;
			this.fragmentResource = source.fragmentResource;
		}

		/// <summary>
		/// リソースを破棄します。
		/// </summary>
		public void DisposeResource(ResourceDisposeContext context, bool completely)
		{
			while (true) {
				// When the context matches everything, the glyphs and the cached size are dropped.
				if (!ResourceDisposeContext.MatchesAll(context)) {
					break;
				}

				SetGlyphsUnavailable(completely);
				SetPreviousAlignmentRectSizeUnavailable(completely);
				break;
			}

			// Separately, the WPF fragment resource is dropped when the context matches the WPF
			// render target type, and both checks can apply in one call.
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetWpf2D))) {
				SetFragmentResourceUnavailable(completely);
			}
		}

		/// <summary>
		/// リソースを破棄します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("DisposeResource(ResourceDisposeContext,bool)")]
		public void DisposeResource(bool completely)
		{
			// Forwards with a null context; ResourceDisposeContext decides what a null context
			// matches.
			DisposeResource((ResourceDisposeContext)null, completely);
		}

		/// <summary>
		/// 要素のデータを保存します。
		/// </summary>
		public void Save(DocumentStorer storer, XmlElement element, string name)
		{
			var owner = storer.Document;
			// Writes a child element with the given name under element. Text is omitted when null
			// or empty and Alignment when TopLeft, while AlignmentRect is always written and the
			// font becomes a nested Font element. DrawsForciblyUpward is not written.
			var node = owner.CreateElement(name); element.AppendChild(node);

			if (!string.IsNullOrEmpty(this.Text)) {
				node.SetAttribute("Text", this.Text);
			}

			if (this.Alignment != TextAlignment.TopLeft) {
				node.SetAttribute("Alignment", this.Alignment.ToString());
			}

			node.SetAttribute("AlignmentRect", this.AlignmentRect.ToString());

			this.Font.Save(storer, node, "Font", false);
		}

		/// <summary>
		/// 要素のデータを読み込みます。
		/// </summary>
		public void Load(DocumentLoader loader, XmlElement element)
		{
			// Resets to the defaults that Save omits, so an absent Text loads as null and an
			// absent Alignment as TopLeft; empty text saved earlier therefore comes back as null.
			// DrawsForciblyUpward and the caches are left untouched.
			this.Text = null;
			this.Alignment = TextAlignment.TopLeft;
			this.AlignmentRect = RotatedRect2D.Empty;
			this.Font = new Font();

			var nameOfText = loader.GetAtomizedName("Text");
			var nameOfAlignment = loader.GetAtomizedName("Alignment");
			var nameOfAlignmentRect = loader.GetAtomizedName("AlignmentRect");
			var nameOfFont = loader.GetAtomizedName("Font");

			// Other attributes are ignored, and an Alignment or AlignmentRect value that fails to
			// parse leaves the default set above.
			foreach (XmlAttribute at in element.Attributes) {
				var name = at.Name;
				var value = at.Value;

				while (true) {
					if (name == nameOfText) {
						this.Text = value;
						break;
					}

					if (name == nameOfAlignment) {
						if (!Enum.TryParse<TextAlignment>(value, out TextAlignment result)) {
							break;
						}

						this.Alignment = result;
						break;
					}

					if (name == nameOfAlignmentRect) {
						if (!RotatedRect2D.TryParse(value, out RotatedRect2D result)) {
							break;
						}

						this.AlignmentRect = result;
						break;
					}
					break;
				}
			}

			// Only element children named Font are read, each into the same Font in document
			// order; text, comment and other non-element nodes are skipped.
			foreach (XmlNode node in element.ChildNodes)
			{
				while (true) {
					if (node.NodeType != XmlNodeType.Element) {
						break;
					}

					var nodeElement = (XmlElement)node;

					while (true) {
						var nodeName = nodeElement.Name;

						if (nodeName != nameOfFont) {
							break;
						}

						this.Font.Load(loader, nodeElement);
						break;
					}
					break;
				}
			}
		}

		/// <summary>
		/// デバッグ情報を記述した文書を要素の情報を元に作成して出力します。
		/// </summary>
		public void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("Text", this.Text);
			documentator.AddParagraph("Alignment", this.Alignment);
			documentator.AddParagraph("AlignmentRect", this.AlignmentRect);
			documentator.AddParagraph("DrawsForciblyUpward", this.DrawsForciblyUpward);

			documentator.BeginSection("Font");
			this.Font.OutputDebugDocument(documentator);
			documentator.EndSection();
		}

		/// <summary>
		/// 要素の描画範囲を取得します。
		/// </summary>
		public Rect2D GetBounds(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			while (true) {
				// Without a matrix on the operation, the modifier path is used and the size may
				// come from the cache. With one, the matrix from operation.GetMatrix2D(modifier)
				// goes through the matrix path and the size is measured fresh. Either way the
				// union of both rectangles' bounds covers text that overflows the alignment
				// rectangle.
				if (operation.Matrix2D.HasValue) {
					break;
				}

				this.GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

				return Rect2D.Unite(alignmentRect.Bounds, textRect.Bounds);
			}

			var secondaryMatrix = operation.GetMatrix2D(modifier);

			this.GetRects(secondaryMatrix, out RotatedRect2D alignmentRect2, out RotatedRect2D textRect2);
			return Rect2D.Unite(alignmentRect2.Bounds, textRect2.Bounds);
		}

		/// <summary>
		/// 要素の描画範囲を取得します。
		/// </summary>
		[Obsolete("GetBounds(GetBoundsElementOperation,OperationElementModifier)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Rect2D GetBounds(ElementBoundsType boundsType, Matrix2D? matrix)
		{
			// Applies the raw matrix directly through the matrix overload of GetRects.
			this.GetRects(matrix, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);
			return Rect2D.Unite(alignmentRect.Bounds, textRect.Bounds);
		}

		/// <summary>
		/// 要素が含む矩形にアライメントされる矩形を要素の情報から計算してオペレーションを実行します。
		/// </summary>
		public void EnumeratePrimitives2D(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			// Both rectangles carry the section transform and upward adjustment before the
			// operation receives them.
			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);
			operation.ActAsAlignedContent(alignmentRect, textRect);
		}

		/// <summary>
		/// 要素を指定量だけ平行移動します。
		/// </summary>
		public void Translate(Vector2 vector)
		{
			// Only the origin moves; size, angle, alignment and font stay as they are.
			this.AlignmentRect.Origin += vector;

			DisposeResource((ResourceDisposeContext)null, false);
		}

		/// <summary>
		/// 要素の座標を変換行列で変換します。
		/// </summary>
		public void Transform(Matrix2D matrix, DirectionTransformMethod transformMethod, AngleRange adjustRange)
		{
			// The font is transformed first because it reads AlignmentRect.Angle, which the next
			// line replaces; swapping the two lines would hand TransformFont the new angle.
			this.Font = TextUtility.TransformFont(this.Font, this.AlignmentRect.Angle, matrix);
			TextUtility.Transform(ref this.AlignmentRect, ref this.Alignment, matrix, transformMethod, adjustRange);

			DisposeResource((ResourceDisposeContext)null, false);
		}

		/// <summary>
		/// 要素の座標を変換行列で変換します。
		/// </summary>
		public void Transform(Matrix2D matrix)
		{
			// Uses Normal direction handling, whatever DrawsForciblyUpward holds, with
			// Transform2DElementOperation's default adjust range.
			Transform(matrix, DirectionTransformMethod.Normal, Transform2DElementOperation.DefaultDirectionAdjustRange);
		}
		/// <summary>
		/// テキスト配置位置決め用トラッカーを追加します。
		/// </summary>
		public void AddOriginTracker(GetTrackersElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			// Tracker placement uses the stored AlignmentRect and Alignment, and the modifier is
			// handed on to the implementer.
			GetTrackers2DElementImplementer.AddTextOriginTracker(operation, modifier, this.AlignmentRect, this.Alignment, baseTag);
		}

		/// <summary>
		/// 配置矩形を変形するためのトラッカーを追加します。
		/// </summary>
		public void AddRectTrackers(GetTrackersElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			GetTrackers2DElementImplementer.AddTextTrackers(operation, modifier, this.AlignmentRect, false, this.Alignment, baseTag);
		}

		/// <summary>
		/// テキスト配置位置決め用トラッカーを座標配列に追加します。
		/// </summary>
		[Obsolete("AddOriginTracker")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void GetOriginTracker(GetTrackersElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			AddOriginTracker(operation, modifier, baseTag);
		}

		/// <summary>
		/// 配置矩形を変形するためのトラッカーを追加します。
		/// </summary>
		[Obsolete("AddRectTrackers")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void GetRectTrackers(GetTrackersElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			AddRectTrackers(operation, modifier, baseTag);
		}

		/// <summary>
		/// トラッカーを操作されているかどうかを判定し、
		/// 必要であれば要素の情報を操作して描画を更新させます。
		/// </summary>
		public bool Track(TrackElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			// TrackText may rewrite Font and AlignmentRect through ref, and the cache reset below
			// runs whether or not tracking changed anything.
			var result = Track2DElementImplementer.TrackText(operation, modifier, this.Alignment, baseTag,
				ref this.Font, ref this.AlignmentRect);

			DisposeResource((ResourceDisposeContext)null, false);

			return result;
		}

		/// <summary>
		/// ユーザへ開示するための情報を要素の情報をもとに作成します。
		/// </summary>
		public void GetInformation(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			// Origin coordinates use the Category notation, font size and rectangle sizes the
			// Numerical one, and the angle the RepetitiveCount one; all values come from the
			// stored, untransformed AlignmentRect.
			var notationCategory = operation.GetNotation(NotationPurpose.Category);
			var notationNumerical = operation.GetNotation(NotationPurpose.Numerical);
			var notationRepetitiveCount = operation.GetNotation(NotationPurpose.RepetitiveCount);

			var fontName = this.Font.ActualFamilyName;
			var fontSize = notationNumerical.ToString(this.Font.Size);
			var alignment = TextAlignmentUtility.GetLabel(this.Alignment);

			var textOriginX = notationCategory.ToString(this.AlignmentRect.Origin.X);
			var textOriginY = notationCategory.ToString(this.AlignmentRect.Origin.Y);
			var sizeX = notationNumerical.ToString(this.AlignmentRect.Size.X);
			var sizeY = notationNumerical.ToString(this.AlignmentRect.Size.Y);
			var angle = notationRepetitiveCount.ToString(this.AlignmentRect.Angle);

			operation.AddInformation("Font.Family", fontName);
			operation.AddInformation("Font.Size", fontSize);
			operation.AddPenColorInformation("Font.PenColor", this.Font.PenColor);
			operation.AddInformation("Text", this.Text);
			operation.AddInformation("Alignment", alignment);
			operation.AddInformation("TextOriginX", textOriginX);
			operation.AddInformation("TextOriginY", textOriginY);
			operation.AddInformation("SizeX", sizeX);
			operation.AddInformation("SizeY", sizeY);
			operation.AddInformation("Angle", angle);
		}

		/// <summary>
		/// 要素を Direct2D1 を用いて描画します。
		/// </summary>
		public void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier, ElementStates states, Color color, bool separateDraw)
		{
			var context2D = context as ElementDrawContext2D;
			// Same flow as the Direct3D11 path, with no CanSkip check before the fragment is
			// built.
			GetColorsWithRegardingStyle(context2D, color, out Color outlineColor, out Color fillColor);

			var drawsPath = outlineColor.A != 0;
			var drawsFill = fillColor.A != 0;

			if (!drawsPath && !drawsFill) {
				return;
			}

			if (separateDraw) {
				if ((context2D.Condition & ElementDrawCondition2D.High) == 0) {
					outlineColor.A = 0;
				}

				if ((context2D.Condition & ElementDrawCondition2D.Normal) == 0) {
					fillColor.A = 0;
				}

				if (outlineColor.A == 0 && fillColor.A == 0) {
					return;
				}
			}

			var font = GetEffectiveFont(modifier);

			GetRects(modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect);

			var glyphsResource = GetGlyphsResource();
			var tfdd2d1 = new TextElementDrawFragmentDirect2D1(glyphsResource, outlineColor, fillColor, font, this.Alignment,
				alignmentRect, textRect);

			context.AddFragment(tfdd2d1);
		}

		/// <summary>
		/// 要素を Direct2D1 を用いて描画します。
		/// </summary>
		public void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier, ElementStates states, bool separateDraw)
		{
			var color = context.GetPenColor(states, null, null, this.Font.PenColor);

			Draw(context, modifier, states, color, separateDraw);
		}

		/// <summary>
		/// <see cref="ElementDrawContextDirect2D1"/>による文字画像要素の描画処理を行います。
		/// </summary>
		[Obsolete("Draw(ElementDrawContextDirect2D1,OperationElementModifier,ElementStates,Color,bool)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Draw(ElementDrawContextDirect2D1 context, ElementStates states, Color color, Matrix2D? matrix, bool separateDraw)
		{
			// Wraps the raw matrix as a local-to-world pair in a new modifier, as the other
			// obsolete overloads do.
			var pair = matrix.HasValue
				? new MatrixPair2D?(MatrixPair2D.FromLocalToWorld(matrix.Value))
				: null;
			var modifier = new OperationElementModifier(null, pair, false);

			Draw(context, modifier, states, color, separateDraw);
		}

		/// <summary>
		/// <see cref="ElementDrawContextDirect2D1"/>による文字画像要素の描画処理を行います。
		/// </summary>
		[Obsolete("Draw(ElementDrawContextDirect2D1,OperationElementModifier,ElementStates,bool)")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Draw(ElementDrawContextDirect2D1 context, ElementStates states, Matrix2D? matrix, bool separateDraw)
		{
			var pair = matrix.HasValue
				? new MatrixPair2D?(MatrixPair2D.FromLocalToWorld(matrix.Value))
				: null;
			var modifier = new OperationElementModifier(null, pair, false);

			Draw(context, modifier, states, separateDraw);
		}
	}
}
