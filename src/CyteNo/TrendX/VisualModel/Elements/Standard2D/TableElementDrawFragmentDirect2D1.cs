/*
 * Draws a table element on a Direct2D render target. The public Draw places a rectangle from the
 * summed row heights and column widths, the alignment, origin, angle and optional matrix, then
 * flips it vertically and builds one item per cell. The private Draw fills cell backgrounds and
 * rule lines under a pushed transform, and DrawTexts then paints each cell's text on top using
 * glyph resources matched by index.
 */
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using Font = CyteNo.TrendX.VisualModel.Base2D.Font;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class TableElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
	{
		#region Fields

		/// <summary>
		/// DrawTexts reads Items by the same index as the cell items, so their order must match the
		/// order EnumerateCellItems yields.
		/// </summary>
		private readonly Table2DGlyphsElementResource glyphsResource;

		private readonly ElementPenFragmentDirect2D1 rulePen;

		/// <summary>
		/// Stored as ARGB, so the top byte is alpha; an alpha of zero makes DrawTexts skip all
		/// text.
		/// </summary>
		private readonly uint textColor;

		private readonly Font font;
		private readonly double padding;
		private readonly double[] rowHeights;

		private readonly double[] columnWidths;

		private readonly Table2DCell[,] cells;

		#region 配置されたとき

		private readonly Alignment alignment;

		private readonly Matrix2D? matrix;

		private readonly Vector2 origin;

		private readonly double angle;

		#endregion

		#endregion

		#region 構築

		public TableElementDrawFragmentDirect2D1(
			Table2DGlyphsElementResource glyphsResource,
			ElementPenFragmentDirect2D1 rulePen,
			System.Windows.Media.Color textColor,
			Font font,
			double padding,
			double[] rowHeights,
			double[] columnWidths,
			Table2DCell[,] cells,
			Alignment alignment,
			Matrix2D? matrix,
			Vector2 origin,
			double angle)
		{
			this.glyphsResource = glyphsResource;
			this.rulePen = rulePen;
			this.textColor = ColorType.ToArgb(textColor);
			this.font = font;
			this.padding = padding;
			// The arrays are cloned so later edits by the caller do not change what this fragment
			// draws.
			this.rowHeights = (double[])rowHeights.Clone();
			this.columnWidths = (double[])columnWidths.Clone();
			this.cells = Table2DElement.CloneCells(cells);
			this.alignment = alignment;
			this.matrix = matrix;
			this.origin = origin;
			this.angle = angle;
		}

		#endregion

		#region 描画


		/// <summary>
		/// 背景を描画します。
		/// </summary>
		private static void FillBackground(
			ElementDrawFragmentContextDirect2D1 context,
			Table2DElement.CellItem[] items)
		{
			// Keeps only cells whose alpha byte is nonzero; for example, 0x00FFFFFF is dropped and
			// 0x80FFFFFF is kept.
			items = items.Where(item => (item.Cell.BackgroundColor & 0xff000000u) != 0).ToArray();

			if (items.Length == 0)
				return;

			var renderTarget = context.D2dRenderTarget;
			DeviceRenderTargetContext renderContext = context.RenderTargetContext;
			for (int index = 0; index < items.Length; ++index)
			{
				Table2DElement.CellItem item = items[index];
				uint color = item.Cell.BackgroundColor;
				if ((color & 0xff000000u) == 0)
					continue;

				// Each cell gets its own brush, which is disposed right after its rectangle is
				// filled.
				using (SolidColorBrushValue fillBrush = renderContext.CreateSolidColorBrush(color))
				{
					RectF rect = GeometryConverter.ToDirect2D(item.BackgroundRect);
					renderTarget.FillRectangle(rect, fillBrush.Value);
				}
			}
		}


		/// <summary>
		/// 格子状の線を描画します。
		/// </summary>
		private void DrawRuleLines(
			ElementDrawFragmentContextDirect2D1 context,
			RotatedRect2D size,
			Vector2 cellSize)
		{
			// Without a rule pen, or if no pen can be created, neither the border nor the grid is
			// drawn.
			if (this.rulePen == null)
				return;

			ElementPenDirect2D1 pen = context.CreatePen(this.rulePen);
			if (pen == null)
				return;

			using (pen)
			{
				// The rectangle starts at zero because the caller has already pushed a transform
				// to the table origin. The public Draw negates the height, so the rectangle is
				// regulated before conversion.
				Rect2D rect = new Rect2D(Vector2.Zero, size.Size);

				rect.Regulate();
				RectF rf = GeometryConverter.ToDirect2D(rect);
				pen.DrawRect(context, rf, true);

				// Grid lines are scaled by cellSize, so they line up with the placed rectangle.
				var rulePosition = Table2DElement.EnumerateGridLines(this.rowHeights, this.columnWidths, size.Size, cellSize);
				foreach (Line2D line in rulePosition)
					LineElementDrawFragmentDirect2D1.DrawLineSnapped(context, pen, line);
			}
		}


		/// <summary>
		/// テキストを描画します。
		/// </summary>
		private void DrawTexts(
			ElementDrawFragmentContextDirect2D1 context,
			RotatedRect2D size,
			Table2DElement.CellItem[] items)
		{
			// Returning early for transparent text or all-empty cells avoids creating a brush and
			// a font face cache.
			if ((this.textColor & 0xff000000u) == 0u)
				return;

			if (items.All(item => string.IsNullOrEmpty(item.Cell.Text)))
				return;

			Font font = TextUtility.TransformFont(this.font, this.angle, this.matrix);
			// This method runs outside the pushed transform, so it builds its own translation and
			// rotation about the origin and applies it to each format rectangle's origin.
			Matrix2D drawMatrix = Matrix2D.Translation(size.Origin);
			if (size.Angle != 0)
				drawMatrix *= Matrix2D.RotationAt(size.Angle, size.Origin);

			SolidColorBrushValue brush = null;
			TextElementDrawFragmentDirect2D1.FontFaceCache fontFaceCache = null;
			try
			{
				var context2 = context.RenderTargetContext;
				brush = context2.CreateSolidColorBrush(this.textColor);
				fontFaceCache = TextElementDrawFragmentDirect2D1.FontFaceCache.Create(context, font);

				for (int index = 0; index < items.Length; ++index)
				{
					var item = items[index];
					// The glyphs are fetched before the empty-text check, so indexes stay aligned
					// with the items.
					GlyphsElementResource glyphs = this.glyphsResource.Items[index];

					if (string.IsNullOrEmpty(item.Cell.Text))
						continue;

					var contentRect = item.ContentRect;
					var formatRect = new RotatedRect2D(contentRect, size.Angle);
					formatRect.Origin.TransformPoint(drawMatrix);
					var textSize = TextUtility.GetTextSize(font, item.Cell.Text);
					var calcRect = TextUtility.GetTextRect(formatRect, textSize, item.Cell.Alignment);
					TextElementDrawFragmentDirect2D1.DrawTextContent(
						context,
						glyphs,
						null,
						brush.Value,
						fontFaceCache,
						item.Cell.Alignment,
						formatRect,
						calcRect);
				}
			}
			finally
			{
				// Both resources are released even if drawing throws; the null checks cover a
				// failure before they were created.
				if (fontFaceCache != null)
					fontFaceCache.Release();
				if (brush != null)
					((ResourceCacherValue)brush).Dispose();
			}
		}


		/// <summary>
		/// 要素に関連付けられた構造を描画します。
		/// </summary>
		private void Draw(
			ElementDrawFragmentContextDirect2D1 context,
			RotatedRect2D size,
			Vector2 cellSize,
			Table2DElement.CellItem[] items)
		{
			Matrix2D matrix = Matrix2D.Translation(size.Origin);
			if (size.Angle != 0)
				matrix = Matrix2D.Rotation(size.Angle) * matrix;

			// Popping in finally keeps the transform stack balanced if filling or drawing throws.
			context.PushTransform(matrix);
			try
			{
				FillBackground(context, items);
				DrawRuleLines(context, size, cellSize);
			}
			finally
			{
				context.PopTransform();
			}
		}


		public override void Draw(ElementDrawFragmentContextDirect2D1 context)
		{
			// These are the unscaled layout sums of the column widths and row heights.
			Vector2 size = Table2DElement.SumSizes(this.rowHeights, this.columnWidths);
			var angle = RectUtility.GetAlignmentRect(this.origin, size, this.angle, this.alignment);
			if (this.matrix.HasValue)
				angle = RectUtility.TransformOrthogonally(angle, this.matrix.Value, this.alignment);

			// This scale maps layout units to the placed size; for example, columns summing to 100
			// placed at width 200 give 2. A near-zero sum uses 1 to avoid dividing by zero.
			Vector2 cellSize = new Vector2(
				RealType.IsTiny(size.X) ? 1 : angle.Size.X / size.X,
				RealType.IsTiny(size.Y) ? 1 : angle.Size.Y / size.Y);

			// Moves the origin to the opposite edge and negates the height and the Y scale, so
			// rows run in the flipped vertical direction.
			angle.Origin += angle.HeightVector;
			angle.Size.Y = -angle.Size.Y;
			cellSize.Y = -cellSize.Y;

			var renderItems = Table2DElement.EnumerateCellItems(this.padding, this.rowHeights, this.columnWidths, this.cells, cellSize).ToArray();

			// Backgrounds and rules are drawn first, so the text lies on top of them.
			Draw(context, angle, cellSize, renderItems);
			DrawTexts(context, angle, renderItems);
		}

		#endregion
	}
}
