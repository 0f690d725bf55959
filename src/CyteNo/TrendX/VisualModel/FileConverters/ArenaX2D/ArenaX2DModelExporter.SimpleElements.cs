/*
 * Serializes leader dimensions, tables and symbols into the binary stream held by writer. Each is
 * written as a fixed header record followed by variable-length arrays. Each writer method returns
 * null when the element is not its type, a zero result when nothing visible would be written, and
 * a nonzero code after writing. Pen, dash, color, text and symbol lookups resolve to ushort
 * indices, with ushort.MaxValue meaning no entry. LINQ delegates are stored in fields on first use
 * and reused on later calls.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	public sealed partial class ArenaX2DModelExporter
	{
		//--------------------------------------------------------------------------------------------------

		private ExportResult? WriteLeaderDimension(Element element)
		{
			// A null result means the element is not a leader dimension, and nothing is written.
			var dimension = element as LeaderDimension2DElement;
			if (dimension is null)
				return null;

			Font font = dimension.Text.Font;

			Vector2 textSize = dimension.Text.GetTextRect().Size;
			// Each lookup yields ushort.MaxValue when no entry is available, and those sentinels
			// drive the visibility test below.
			ushort penThickness = GetPenIndex(dimension.PenThickness, null);
			ushort penDashStyle = ResolveColorIndexFromCache(dimension.PenDashStyle, null);
			ushort penColor = ResolveColorIndex(dimension.PenColor, null);
			ushort penColorFont = ResolveColorIndex(font.PenColor, null);
			// Glyphs are indexed only when the font color resolves; otherwise glyphIndex keeps the
			// sentinel.
			ushort glyphIndex = ushort.MaxValue;
			if (penColorFont != ushort.MaxValue)
			{
				TextUtility.Glyph[] glyphs = dimension.Text.GetGlyphs();
				glyphIndex = GetTextIndex(glyphs, null);
			}

			// Nothing visible to export
			if (penColor == ushort.MaxValue &&
				glyphIndex == ushort.MaxValue &&
				((int)font.Style & 128) == 0)
				return (ExportResult)0;

			Polyline2D polyline = dimension.Polyline;
			// The selector is created once and cached in a field, so later calls reuse it instead
			// of allocating a new delegate from the method group.
			if (vectorItemSelector == null)
				vectorItemSelector = ToPointE;
			ArenaPoint[] points = polyline.Points.Select(vectorItemSelector).ToArray();

			byte textStretch = ToByteScale(font.Stretch);
			byte textOrientationWithStyle = ToAngleByte(font.Orientation, font.Style);
			TerminalFlags flags = BuildDimensionFlags(dimension.Component, dimension.Terminal.Type, (TerminalType)0, font.Style, dimension.Text.Alignment);
			TerminalFlags arrowFlags = TerminalFlags.Visible | TerminalFlags.Locked | TerminalFlags.Selected | TerminalFlags.Hidden | TerminalFlags.Printable;
			int arrowFlagsShift = 5;
			// Shifting by 5 moves every arrowFlags bit up five places, giving the mask of terminal
			// bits inside flags.
			TerminalFlags terminalFlags = (TerminalFlags)((uint)arrowFlags << arrowFlagsShift);

			// A terminal needs at least one segment
			if (points.Length < 2)
				flags &= ~terminalFlags;

			// When both the alignment rectangle and the measured text have a zero width or height,
			// the mask 0xFFBFFFFF clears bit 22 of flags.
			if ((dimension.Text.AlignmentRect.Size.X == 0d || dimension.Text.AlignmentRect.Size.Y == 0d) &&
				(textSize.X == 0d || textSize.Y == 0d))
				flags &= (TerminalFlags)0xFFBFFFFFu;

			// The header always carries the point count and the three pen indices. Optional
			// sections are filled only for flags still set, and untouched fields stay at their
			// default zero.
			FontRecord record = default(FontRecord);
			record.Cols = (ushort)points.Length;
			record.Rows = penThickness;
			record.Depth = penDashStyle;
			record.Level = penColor;
			record.Payload = flags;

			// Any terminal bit left set implies at least two points, so Points[0] and Points[1]
			// exist here.
			if ((flags & terminalFlags) != 0)
			{
				Line2D line = Line2D.FromStartEnd(polyline.Points[0], polyline.Points[1]);
				double position = dimension.Terminal.Position;
				double terminalSize = MeasureTerminal(dimension.Terminal);
				// The angle is the first segment's direction turned by pi. terminalPoint is Origin
				// + Vector * position, so position 0.5 gives the point halfway along Vector.
				double angle = line.Vector.Angle + AngleType.Pi;
				Vector2 terminalPoint = line.Origin + line.Vector * position;
				record.Size = ToFloat(position);
				record.Ascent = ToFloat(terminalSize);
				record.Descent = ToFloat(angle);
				record.Name = ToArenaPoint(terminalPoint);
			}

			// Ellipse frame around the text
			if ((flags & TerminalFlags.Selected) != 0)
			{
				record.Style = ToArenaPoint(dimension.TextFrame.Ellipse.Center);
				record.Weight = ToArenaPoint(dimension.TextFrame.Ellipse.Radius);
				record.Leading = ToFloat(dimension.TextFrame.Ellipse.Angle);
				record.Order = GetPenIndex(dimension.TextFrame.PenThickness, null);
				record.Index = ResolveColorIndexFromCache(dimension.TextFrame.PenDashStyle, null);
			}

			// The text block stores the alignment rectangle, its angle, the measured text size,
			// font stretch and orientation, and the font color and glyph indices.
			if ((flags & TerminalFlags.Hidden) != 0)
			{
				record.Brush = ConvertRect(dimension.Text.AlignmentRect.GetRect());
				record.Spacing = ToFloat(dimension.Text.AlignmentRect.Angle);
				record.Origin = ToArenaPoint(textSize);
				record.Kind = textStretch;
				record.Extra = textOrientationWithStyle;
				record.Count = penColorFont;
				record.Offset = glyphIndex;
			}

			// The record comes first, then the point array whose length is stored in Cols.
			Write<FontRecord>(writer, record);
			Write<ArenaPoint>(writer, points);
			return (ExportResult)114;
		}

		/// <summary>
		/// Maps the low two alignment bits to codes 1–3 and bits 2–3 to 4 or 8. For example,
		/// alignment 6 gives 2 | 4 = 6, and alignment 0 gives None.
		/// </summary>
		private static TextAlignmentCode ToTextAlignmentCode(TextAlignment alignment)
		{
			TextAlignmentCode code = TextAlignmentCode.None;

			switch ((int)alignment & 3)
			{
				case 1:
					code |= (TextAlignmentCode)1;
					break;
				case 2:
					code |= (TextAlignmentCode)2;
					break;
				case 3:
					code |= (TextAlignmentCode)3;
					break;
			}

			// Only exactly 4 or 8 are mapped, so alignment 13 has vertical 12 and yields code 1.
			int vertical = (int)alignment & 12;
			if (vertical == 4)
				code |= (TextAlignmentCode)4;
			else if (vertical == 8)
				code |= (TextAlignmentCode)8;

			return code;
		}

		/// <summary>
		/// Copies style bits 0–5 one to one and drops higher bits such as 128. For example, style
		/// 0x85 gives 5.
		/// </summary>
		private static FillFlags ToFillFlags(FontStyle style)
		{
			FillFlags flags = FillFlags.None;
			if (((int)style & 1) != 0)
				flags |= (FillFlags)1;
			if (((int)style & 2) != 0)
				flags |= (FillFlags)2;
			if (((int)style & 4) != 0)
				flags |= (FillFlags)4;
			if (((int)style & 8) != 0)
				flags |= (FillFlags)8;
			if (((int)style & 16) != 0)
				flags |= (FillFlags)16;
			if (((int)style & 32) != 0)
				flags |= (FillFlags)32;
			return flags;
		}

		private ExportResult? WriteTable(Element element)
		{
			// The layout carries exporter, table, font and column count, so GetTextRect2 and
			// GetCellGlyphs can be passed per cell as method groups.
			var layout = new CellTextLayout();
			layout.Exporter = this;
			layout.Table = element as Table2DElement;
			if (layout.Table is null)
				return null;

			layout.Font = layout.Table.Font;

			if (cellItemFilter == null)
				cellItemFilter = HasCellContent;
			// Only cells accepted by HasCellContent are kept. Every per-cell array below is built
			// from this same ordered array, so index i refers to the same cell in all of them.
			Table2DElement.CellItem[] cellItems = layout.Table.GetCellItems().Where(cellItemFilter).ToArray();

			int numberOfRows = layout.Table.RowHeights.Length;
			layout.ColumnCount = layout.Table.ColumnWidths.Length;
			int numberOfTexts = cellItems.Length;

			// These counts are stored as ushort in the header, so values above 65535 are reported.
			if (numberOfRows > 65535)
				ReportError("{0} has too many rows.", element);
			if (layout.ColumnCount > 65535)
				ReportError("{0} has too many columns.", element);
			if (numberOfTexts > 65535)
				ReportError("{0} contains too many texts.", element);

			ushort penThickness = GetPenIndex(layout.Table.PenThickness, null);
			ushort penDashStyle = ResolveColorIndexFromCache(layout.Table.PenDashStyle, null);
			ushort penColor = ResolveColorIndex(layout.Table.PenColor, null);
			ushort textPenColor = ResolveColorIndex(layout.Font.PenColor, null);

			if (cellItemCodeSelector == null)
				cellItemCodeSelector = GetCellBackground;
			var cellCodes = cellItems.Select(cellItemCodeSelector);
			if (codeTransform == null)
				codeTransform = NormalizeColor;
			// Each cell's background code goes through NormalizeColor to become the stored uint
			// color.
			uint[] cellColors = cellCodes.Select(codeTransform).ToArray();

			if (rectItemSelector == null)
				rectItemSelector = GetRectSize;
			ArenaPoint[] cellItemRects = cellItems
				.Select<Table2DElement.CellItem, RotatedRect2D>(layout.GetTextRect2)
				.Select(rectItemSelector)
				.ToArray();

			// Both branches produce one index per cell, which keeps glyphs parallel to the other
			// cell arrays.
			ushort[] glyphs;
			if (textPenColor != ushort.MaxValue)
			{
				glyphs = cellItems
					.Select<Table2DElement.CellItem, TextUtility.Glyph[]>(layout.GetCellGlyphs)
					.Select(cellGlyphs => GetTextIndex(cellGlyphs, null))
					.ToArray();
			}
			else
			{
				if (cellItemShortSelector == null)
					cellItemShortSelector = GetNoneIndex;
				glyphs = cellItems.Select(cellItemShortSelector).ToArray();
			}

			// The table is skipped only when no pen color resolves, every cell color is zero and
			// every glyph index is the sentinel. All returns true on an empty sequence, so a table
			// with no kept cells and no pen color also exports nothing.
			if (penColor == ushort.MaxValue)
			{
				if (uintPredicate == null)
					uintPredicate = IsZeroColor;
				if (cellColors.All(uintPredicate))
				{
					if (ushortPredicate == null)
						ushortPredicate = IsNoneValue;
					if (glyphs.All(ushortPredicate))
						return (ExportResult)0;
				}
			}

			RotatedRect2D rect = layout.Table.GetRect();
			// Moves the origin by the height vector to the far side of the rectangle along its
			// height direction before the rectangle is stored.
			rect.Origin = rect.Origin + rect.HeightVector;

			if (rowHeightConverter == null)
				rowHeightConverter = ToFloatHeight;
			float[] rowHeights = layout.Table.RowHeights.Select(rowHeightConverter).ToArray();
			if (columnWidthConverter == null)
				columnWidthConverter = ToFloatWidth;
			float[] colWidths = layout.Table.ColumnWidths.Select(columnWidthConverter).ToArray();
			if (cellItemKeySelector == null)
				cellItemKeySelector = GetCellColumn;
			ushort[] columnIndex = cellItems.Select(cellItemKeySelector).ToArray();
			if (cellItemIdSelector == null)
				cellItemIdSelector = GetCellRow;
			ushort[] rowIndex = cellItems.Select(cellItemIdSelector).ToArray();
			if (cellItemByteSelector == null)
				cellItemByteSelector = GetCellAlignment;
			byte[] alignments = cellItems.Select(cellItemByteSelector).ToArray();

			byte stretch = ToByteScale(layout.Font.Stretch);
			byte orientationWithStyle = ToAngleByte(layout.Font.Orientation, layout.Font.Style);
			FillFlags fontFlags = ToFillFlags(layout.Font.Style);

			// The header holds geometry, padding, pen and font settings, and the row, column and
			// text counts that size the arrays written after it.
			BrushRecord tableHeader = default(BrushRecord);
			tableHeader.Brush = ConvertRect(rect.GetRect());
			tableHeader.Width = ToFloat(rect.Angle);
			tableHeader.Height = ToFloat(layout.Table.Padding);
			tableHeader.Left = penThickness;
			tableHeader.Top = penDashStyle;
			tableHeader.Right = penColor;
			tableHeader.Cap = stretch;
			tableHeader.Join = orientationWithStyle;
			tableHeader.Dash = textPenColor;
			tableHeader.Gap = (ushort)numberOfRows;
			tableHeader.Offset = (ushort)layout.ColumnCount;
			tableHeader.Pattern = (ushort)numberOfTexts;
			tableHeader.Fill = fontFlags;

			// A reader relies on this order: row heights, column widths, then the per-cell column
			// indices, row indices, colors, rects, glyph indices and alignments.
			Write<BrushRecord>(writer, tableHeader);
			Write<float>(writer, rowHeights);
			Write<float>(writer, colWidths);
			Write<ushort>(writer, columnIndex);
			Write<ushort>(writer, rowIndex);
			Write<uint>(writer, cellColors);
			Write<ArenaPoint>(writer, cellItemRects);
			Write<ushort>(writer, glyphs);
			Write<byte>(writer, alignments);
			return (ExportResult)98;
		}

		private ExportResult? WriteSymbol(Element element)
		{
			var symbol = element as Symbol2DElement;
			if (symbol is null)
				return null;

			// With the pen color disabled, the symbol is still written with the sentinel color.
			// With it enabled but unresolved, the symbol is skipped with a zero result.
			ushort penColor = ushort.MaxValue;
			if (symbol.PenColorIsEnabled)
			{
				penColor = ResolveColorIndex(symbol.PenColor, null);
				if (penColor == ushort.MaxValue)
					return (ExportResult)0;
			}

			// The stored scale comes from the model, through GetActualScale, rather than directly
			// from the symbol.
			double scale = symbol.GetActualScale(this.Model);
			ushort symbolIndex = GetSymbolIndex(symbol.Key);

			RectRecord record = default(RectRecord);
			record.Origin = ToArenaPoint(symbol.Point);
			record.Width = ToFloat(scale);
			record.Height = ToFloat(symbol.Angle);
			record.Kind = penColor;
			record.Layer = symbolIndex;
			// The symbol is written as a single record with no trailing arrays.
			Write<RectRecord>(writer, record);
			return (ExportResult)160;
		}
	}
}
