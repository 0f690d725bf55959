/*
 * Draws a table's cell backgrounds, grid rules and cell text through the device drawing context.
 * The constructor stores the layout and copies the row, column and cell data, so later changes by
 * the caller do not alter what is drawn. Draw places the table's bounding rectangle from origin,
 * angle and alignment, optionally maps it through the matrix, and derives a per-axis scale with
 * the vertical axis flipped. It then lists the cell items once, draws backgrounds and rules under
 * a pushed transform, and draws text afterwards so it lies on top. Each cell item is paired with
 * the glyph resource at the same index.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;

using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
  public sealed class TableElementDrawFragmentDirect3D112D
    : ElementDrawFragmentDirect3D112D
  {

    private readonly Table2DGlyphsElementResource _glyphsResource;

    private readonly ElementPenFragmentDirect3D112D _rulePen;

    private readonly UInt32 _textColorArgb;

    private readonly Font _font;

    private readonly Double _padding;

    private readonly Double[] _rowHeights;

    private readonly Double[] _columnWidths;

    private readonly Table2DCell[,] _cells;

    private readonly Alignment _alignment;

    private readonly Matrix2D? _matrix;

    private readonly Vector2 _origin;

    private readonly Double _angle;

    public TableElementDrawFragmentDirect3D112D(
      Table2DGlyphsElementResource glyphsResource,
      ElementPenFragmentDirect3D112D rulePen,
      Color textColor,
      Font font,
      Double padding,
      Double[] rowHeights,
      Double[] columnWidths,
      Table2DCell[,] cells,
      Alignment alignment,
      Matrix2D? matrix,
      Vector2 origin,
      Double angle)
    {
      this._glyphsResource = glyphsResource;
      this._rulePen = rulePen;
      // Kept as packed ARGB so transparency can be tested by masking the top (alpha) byte.
      this._textColorArgb = ColorType.ToArgb(textColor);
      this._font = font;
      this._padding = padding;
      // The arrays are cloned so that later edits to the caller's arrays do not change this
      // fragment.
      this._rowHeights = (Double[])rowHeights.Clone();
      this._columnWidths = (Double[])columnWidths.Clone();
      this._cells = Table2DElement.CloneCells(cells);
      this._alignment = alignment;
      this._matrix = matrix;
      this._origin = origin;
      this._angle = angle;
    }

    private static void _DrawBackground(ElementDrawFragmentContextDirect3D112D context,
      Table2DElement.CellItem[] drawCells)
    {
      // Drops cells whose alpha byte is zero; for example 0x00FFFFFF is skipped while 0x80FF0000
      // is filled.
      drawCells = drawCells.Where(
        item => (item.Cell.BackgroundColor & 0xFF000000U) != 0U).ToArray();
      if (drawCells.Length == 0)
      {
        return;
      }

      foreach (Table2DElement.CellItem item in drawCells)
      {
        UInt32 backgroundColor = item.Cell.BackgroundColor;
        if ((backgroundColor & 0xFF000000U) == 0U)
        {
          continue;
        }
        // A separate brush is created and disposed for each filled cell.
        using (ElementBrushDirect3D112D backgroundBrush =
          context.CreateSolidBrush(backgroundColor))
        {
          context.FillRect(backgroundBrush, item.BackgroundRect);
        }
      }
    }

    private void _DrawRule(ElementDrawFragmentContextDirect3D112D context,
      RotatedRect2D rect, Vector2 scale)
    {
      // Without a rule pen, neither the outer frame nor the grid lines are drawn.
      if (this._rulePen == null)
      {
        return;
      }

      ElementPenDirect3D112D rulePen = context.CreatePen(this._rulePen);
      if (rulePen == null)
      {
        return;
      }
      try
      {
        // The frame starts at zero because _DrawContent has already pushed a translation to
        // rect.Origin; its height is negative after the flip in Draw.
        Rect2D frame = new Rect2D(Vector2.Zero, rect.Size);
        context.DrawRect(rulePen, frame);

        // Grid lines are derived from the unscaled row and column sizes, fitted to rect.Size with
        // the scale.
        foreach (Line2D line in Table2DElement.EnumerateGridLines(this._rowHeights,
          this._columnWidths, rect.Size, scale))
        {
          context.DrawLine(rulePen, line);
        }
      }
      finally
      {
        rulePen.Dispose();
      }
    }

    private void _DrawContent(ElementDrawFragmentContextDirect3D112D context,
      RotatedRect2D rect, Vector2 scale, Table2DElement.CellItem[] presentCells)
    {
      // Rotation is combined only for a nonzero angle, so local coordinates map onto the placed
      // rectangle.
      Matrix2D transform = Matrix2D.Translation(rect.Origin);
      if (rect.Angle != 0.0)
      {
        transform = Matrix2D.Rotation(rect.Angle) * transform;
      }
      context.PushTransform(transform);

      // The finally block keeps PopTransform paired with PushTransform even if drawing throws.
      try
      {
        _DrawBackground(context, presentCells);
        this._DrawRule(context, rect, scale);
      }
      finally
      {
        context.PopTransform();
      }
    }

    private void _DrawText(ElementDrawFragmentContextDirect3D112D context,
      RotatedRect2D rect, Table2DElement.CellItem[] presentCells)
    {
      // A fully transparent text colour means nothing is drawn, so the font transform is skipped.
      if ((this._textColorArgb & 0xFF000000U) == 0U)
      {
        return;
      }
      if (presentCells.All(item => string.IsNullOrEmpty(item.Cell.Text)))
      {
        return;
      }

      // The font is adjusted for the element angle and optional matrix before glyphs are measured
      // or drawn.
      Font textFont = TextUtility.TransformFont(
        this._font, this._angle, this._matrix);

      Matrix2D transform = Matrix2D.Translation(rect.Origin);
      if (rect.Angle != 0.0)
      {
        transform *= Matrix2D.RotationAt(rect.Angle, rect.Origin);
      }

      for (Int32 index = 0; index < presentCells.Length; index++)
      {
        Table2DElement.CellItem presentCell = presentCells[index];
        // The glyph is fetched before the empty-text check, so Items needs at least as many
        // entries as presentCells.
        GlyphsElementResource glyphs = this._glyphsResource.Items[index];
        if (string.IsNullOrEmpty(presentCell.Cell.Text))
        {
          continue;
        }

        Rect2D contentRect = presentCell.ContentRect;
        RotatedRect2D contentRotatedRect = new RotatedRect2D(contentRect, rect.Angle);
        contentRotatedRect.Origin.TransformPoint(transform);

        // The measured size places the text inside the content rectangle according to the cell's
        // own alignment.
        Vector2 textSize = TextUtility.GetTextSize(textFont, presentCell.Cell.Text);
        RotatedRect2D textRect = TextUtility.GetTextRect(contentRotatedRect, textSize,
          presentCell.Cell.Alignment);

        TextElementDrawFragmentDirect3D112D.DrawGlyphsText(context,
          glyphs, 0, this._textColorArgb, textFont, presentCell.Cell.Alignment,
          contentRotatedRect, textRect);
      }
    }

    /// <inheritdoc/>
    public override void Draw(ElementDrawFragmentContextDirect3D112D context)
    {
      Vector2 v0 = Table2DElement.SumSizes(this._rowHeights, this._columnWidths);
      RotatedRect2D rect = RectUtility.GetAlignmentRect(
        this._origin, v0, this._angle, this._alignment);
      if (this._matrix != null)
      {
        rect = RectUtility.TransformOrthogonally(rect, this._matrix.Value, this._alignment);
      }

      // The IsTiny guard avoids dividing by a near-zero size; if v0.X is 70 and rect.Size.X is
      // 140, scale.X is 2.
      Vector2 scale = new Vector2(
        RealType.IsTiny(v0.X) ? 1.0 : rect.Size.X / v0.X,
        RealType.IsTiny(v0.Y) ? 1.0 : rect.Size.Y / v0.Y);
      // Moving the origin by the height vector and negating the height flips the vertical axis; a
      // scale of (2, 2) becomes (2, -2).
      rect.Origin += rect.HeightVector;
      rect.Size.Y = -rect.Size.Y;
      scale.Y = -scale.Y;

      // Materialised once so that background, rule and text passes share the same order and
      // indexes.
      Table2DElement.CellItem[] presentCells = Table2DElement.EnumerateCellItems(
        this._padding, this._rowHeights, this._columnWidths, this._cells, scale).ToArray();
      this._DrawContent(context, rect, scale, presentCells);
      this._DrawText(context, rect, presentCells);
    }
  }
}
