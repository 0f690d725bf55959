/*
 * Fills a GDI+ path with sets of parallel stroked lines, one set per entry in the stored array.
 * CreateBrush hands the instance Draw to an ElementBrushGdi2D, and that Draw walks the entries
 * while sharing one GraphicsState, so the clip to the path is set once and restored at the end.
 * For each entry, a grid of lines is built over the path bounds and culled against the viewport.
 * Up to the limit, the lines are stroked one by one; above it, the path is filled with a tiled
 * bitmap of a single bar instead.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;

internal sealed class ElementBrushFragment : ElementBrushFragmentGdi2D
{
  /// <summary>
  /// Entries are drawn in array order, each producing its own grid of lines.
  /// </summary>
  private readonly Lines2DMaterial.DrawnLine[] _lines;
  
  internal ElementBrushFragment
    (uint graphicsType, Lines2DMaterial.DrawnLine[] lines)
    : base(graphicsType)
  {
    _lines = lines; }

  /// <summary>
  /// Null or empty input yields null, which leaves the pen solid. An odd-length pattern is repeated
  /// once so dashes and gaps keep alternating; for example, {2,1,3} becomes {2,1,3,2,1,3}.
  /// </summary>
  private static float[] ToDashPattern(double[] values)
  {
    if (values == null) return null;
    if (values.Length == 0) return null;
    var dashes = values.Select(d => (float)d);
    if (values.Length % 2 != 0) dashes = dashes.Concat(dashes);
    return dashes.ToArray();
  }

  /// <summary>
  /// Returns true when the line's bounds lie inside rect or the line crosses any edge of rect; a
  /// line wholly outside returns false.
  /// </summary>
  private static bool Check(Line2D line, Rect2D rect)
  {
    if (rect.Contains(line.Bounds)) return true;
    var es = rect.Edges;
    for (int i = 0; i < es.Length; i++)
    {
      var e = es[i];
      if (!e.IntersectsWith(line)) continue;
      return true;
    }
    return false;
  }

  private static void DrawLine
    (ElementDrawFragmentContextGdi2D context, Pen pen,
     Line2D[] lines, GraphicsPath path, ref GraphicsState state)
  {
    var g = context.Graphics;
    // Only the first call saves the state and clips to the path, and later calls reuse that clip.
    // The caller restores the state.
    if (state == null)
    {
      state = g.Save();
      var region = new Region(path);
      try
      {
        g.IntersectClip(region);
      }
      finally { region?.Dispose(); }
    }
    foreach (var line in lines)
    {
      var start = line.Start.ToGdi();
      var end = line.End.ToGdi();
      g.DrawLine(pen, start, end);
    }
  }
  
  private static void Draw
    (ElementDrawFragmentContextGdi2D context, Pen pen,
     Vector2 barSize, Vector2 barOrigin, Vector2 barDirX, Vector2 barDirY,
     GraphicsPath path)
  {
    // Clamping keeps the bitmap between 1 and 1024 pixels per side, so a tiny or huge bar still
    // gives a valid bitmap.
    const int maxU = 1024; const int maxV = 1024; const int minW = 1;
    
    var size = barSize * context.SectionToDeviceScaling;
    var width = (int)Math.Ceiling(size.X);
    var height = (int)Math.Ceiling(size.Y);
    if (width < minW) width = minW;
    if (height < minW) height = minW;
    if (width > maxU) width = maxU;
    if (height > maxV) height = maxV;

    using (var barBitmap = new Bitmap(width, height))
    {
      using (var g = Graphics.FromImage(barBitmap))
      {
        context.Quality.ApplyTo(g);
        g.Clear(Color.Transparent);
        // Converts the pen width from bar units to bitmap pixels. For example, width 2 with
        // barSize.X 10 and a bitmap width of 50 gives 10.
        pen.Width = (float)(pen.Width * width / barSize.X);
        var p1 = default(PointF);
        // The bar is drawn as a horizontal line across the vertical middle of the bitmap.
        var p2 = new PointF(width, height / 2f);
        p1.Y = p2.Y;
        g.DrawLine(pen, p1, p2);
      }
      using (var brush = new TextureBrush(barBitmap, WrapMode.Tile))
      {
        // Maps the bitmap to the grid axes. The origin moves back half of barDirY so the bitmap's
        // middle row sits on the line.
        var m = Matrix2D.Scaling(1d / width, 1d / height) *
                Matrix2D.FromOriginAxes(barOrigin - barDirY / 2, barDirX, barDirY);
        brush.Transform = m.ToGdi();
        var g = context.Graphics;
        g.FillPath(brush, path);
      }
    }
  }

  private static void Draw
    (ElementDrawFragmentContextGdi2D context, Lines2DMaterial.DrawnLine line,
     Vector2 barDirX, Vector2? barOffset, GraphicsPath path,
     ref GraphicsState state)
  {
    const int maxLineNumber = 10000;
    const int baseLineNumber = 100;
    var width = line.Thickness;
    var offsets = line.DashStyle;
    var color = line.Color.ToGdiColor();
    context.AdjustPen(ref width, ref offsets);
    // A zero width or a fully transparent colour draws nothing for this entry.
    if (width == 0d) return;
    if (color.A == 0) return;
    var barOrigin = line.Origin3;
    if (barOffset != null) barOrigin += barOffset.Value;
    var angle = AngleType.Regulate(line.Direction2);
    var origin = barDirX;
    if (barOffset != null) origin += barOffset.Value;
    var delta = barOrigin - origin;
    // For offsets of 10000 or more on either axis, the delta is reduced modulo the line spacing in
    // the unrotated frame. This moves barOrigin close to the reference point and keeps coordinates
    // small.
    if (Math.Abs(delta.X) >= 10000 || Math.Abs(delta.Y) >= 10000)
    {
      if (angle != 0d)
      {
        var rotation = Matrix2D.Rotation(-angle);
        origin.TransformPoint(rotation);
        delta.TransformVector(rotation);
      }
      barOrigin.X = origin.X + delta.X % line.Position.X;
      barOrigin.Y = origin.Y + delta.Y % line.Position.Y;
      if (angle != 0d) barOrigin.TransformPoint(Matrix2D.Rotation(angle));
    }
    Rect2D GetBounds(Matrix2D? m)
    {
      RectangleF bounds;
      if (m != null) bounds = path.GetBounds(m.Value.ToGdi());
      else bounds = path.GetBounds();
      return new Rect2D(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
    }
    var gf = new Material.GetElementBounds2D(GetBounds);
    LineGridBuilder.BuildGridLines(barOrigin, line.Position, angle, gf, null,
      out var gridOrigin, out var lines, out var gridDirX, out var gridDirY);
    var clipRect = context.GetViewportClipRect(width);
    // The viewport rect gets the same offset that was added to the origins.
    if (clipRect != null && barOffset != null)
    {
      var r = clipRect.Value;
      r.Origin += barOffset.Value;
      clipRect = r;
    }
    if (clipRect != null) lines = lines.Where(l => Check(l, clipRect.Value));
    var limitBarNumber = context.IsStill ? maxLineNumber : baseLineNumber;
    // Taking one more than the limit is enough to detect overflow without materialising the whole
    // grid. Still frames allow 10000 lines, others 100.
    var lines2 = lines.Take(limitBarNumber + 1).ToArray();
    if (lines2.Length == 0) return;
    var tooMany = lines2.Length > limitBarNumber;
    var dashPattern = ToDashPattern(offsets);
    using (var pen = new Pen(color, (float)width))
    {
      if (dashPattern != null)
      {
        pen.DashPattern = dashPattern;
        // Starting halfway into the first dash centres the dash pattern on the line origin.
        pen.DashOffset = dashPattern[0] / 2;
      }
      if (!tooMany) DrawLine(context, pen, lines2, path, ref state);
      else Draw(context, pen, line.Position, gridOrigin, gridDirX, gridDirY, path);
    }
  }
  
  private void Draw(ElementDrawFragmentContextGdi2D context, Vector2 barDirX,
                                Vector2? barOffset, GraphicsPath path)
  {
    var graphics = context.Graphics;
    GraphicsState state = null;
    try
    {
      // The shared state lets the clip be set once, and finally restores it even if drawing
      // throws.
      foreach (var item in _lines) Draw(context, item, barDirX, barOffset, path, ref state);
    }
    finally { if (state != null) graphics.Restore(state); }
  }
  
  public override ElementBrushGdi2D CreateBrush
    (ElementDrawFragmentContextGdi2D context, Vector2 barDirX, Vector2? barOffset)
  {
    return new ElementBrushGdi2D(this, Draw, barDirX, barOffset);
  }

}
