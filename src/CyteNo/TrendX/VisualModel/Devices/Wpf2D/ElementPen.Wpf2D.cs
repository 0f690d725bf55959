/*
 * Builds and caches WPF pens for an element outline made of a background stroke and an optional
 * foreground stroke, and draws lines, rectangles and polylines with them. The constructor fixes
 * the thicknesses, colors and dash pattern. The pen getters then create each of eight pen variants
 * on first use and reuse it: two layers, each with four cap and dash combinations. The public draw
 * methods either stroke the shape with the default dashed pens, or, in caps-dash mode, split each
 * edge so whole dash periods sit centred and the leftover at both ends is drawn solid. Every draw
 * method draws the background before the foreground, so the foreground lies on top.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D {
/// <summary>
/// ElementPen の WPF2D 描画用の内部定義です。
/// </summary>
public sealed class ElementPenWpf2D {
  /// <summary>
  /// An odd-length dash array is doubled to even length, so dash and gap keep alternating across
  /// repeats; for example {2,1,3} becomes {2,1,3,2,1,3}. A layer whose thickness is 0 or whose
  /// color has a zero top byte keeps its fields at 0, and its pens later come back null. Here
  /// height is the foreground thickness.
  /// </summary>
  internal ElementPenWpf2D(DeviceRenderContext ctx, double width, double height, double[] dashes, uint color, uint offsetColor) {
    if (dashes != null) {
      var result = dashes.AsEnumerable();
      if (dashes.Length % 2 != 0)
        result = result.Concat(result);
      this.dashes = result.ToArray();
    }

    bool backgroundVisible = width != 0 && (color & 0xFF000000u) != 0;
    bool foregroundVisible = height != 0 && (offsetColor & 0xFF000000u) != 0;

    if (backgroundVisible) {
      this.width = width;
      this.color = color;
    }

    if (foregroundVisible) {
      this.offset = height;
      this.offsetColor = offsetColor;
    }
  }

  internal bool HasDashStyle {
    get {return this.dashes != null;}
  }

  /// <summary>
  /// Sum of the dash array, in units of pen thickness, cached on first read. A sum of 0 counts as
  /// not yet computed, so it is summed again on every read.
  /// </summary>
  private double DashesLength {
    get {
      if (this.dashesLength == 0)
        this.dashesLength = this.dashes.Sum(dsh => dsh);
      return this.dashesLength;
    }
  }

  /// <summary>
  /// The color is stored only when the constructor found the layer visible, so a nonzero value
  /// means visible.
  /// </summary>
  private bool BackgroundPenIsVisible {
    get {return this.color != 0;}
  }

  private bool ForegroundPenIsVisible {
    get {return this.offsetColor != 0;}
  }

  /// <summary>
  /// Returns the default variant, dashed with round caps, or null when the background is hidden.
  /// </summary>
  public Pen GetBackgroundPen(ElementDrawFragmentContextWpf2D context) {
    return this.GetBackgroundPen(context, PenPart.Center);
  }

  public Pen GetForegroundPen(ElementDrawFragmentContextWpf2D context) {
    return this.GetForegroundPen(context, PenPart.Center);
  }

  public delegate void DrawGeometry(Pen pen);

  /// <summary>
  /// 背景描画と、必要があれば前景描画を行なう図形描画メソッドのラッパーです。
  /// </summary>
  /// <param name="context">現在の描画コンテキスト。</param>
  /// <param name="drawGeometry">指定されたペンで図形を描画するメソッドです。</param>
  public void Draw(ElementDrawFragmentContextWpf2D context, DrawGeometry drawGeometry) {
    // Both pens are the Center variant; the callback runs once per visible layer, background
    // first.
    var backgroundPen = this.GetBackgroundPen(context);
    var foregroundPen = this.GetForegroundPen(context);

    if (backgroundPen != null) {
      drawGeometry(backgroundPen);
    }

    if (foregroundPen != null) {
      drawGeometry(foregroundPen);
    }
  }

  /// <summary>
  /// 背景描画用のペンを返します。
  /// </summary>
  /// <param name="context">現在の描画コンテキスト。</param>
  /// <param name="part">ペンの用途。</param>
  /// <returns>背景が見えなければ null。</returns>
  private Pen GetBackgroundPen(ElementDrawFragmentContextWpf2D context, PenPart part) {
    if (!this.BackgroundPenIsVisible)
      return null;

    // Start and Side are solid; End and the default are dashed. Side has a round start and a flat
    // end, so it can meet a dashed piece without a bulge at the joint.
    switch (part) {
    case PenPart.Start:
      return GetPen(context, dashes: null, width: this.width, color: this.color, startLineCap: PenLineCap.Round, endLineCap: PenLineCap.Round, pen: ref this.backgroundStartPen);

    case PenPart.End:
      return GetPen(context, this.dashes, this.width, this.color, startLineCap: PenLineCap.Flat, endLineCap: PenLineCap.Flat, pen: ref this.backgroundEndPen);

    case PenPart.Side:
      return GetPen(context, dashes: null, width: this.width, color: this.color, startLineCap: PenLineCap.Round, endLineCap: PenLineCap.Flat, pen: ref this.backgroundSidePen);

    default:
      return GetPen(context, this.dashes, this.width, this.color, startLineCap: PenLineCap.Round, endLineCap: PenLineCap.Round, pen: ref this.backgroundPen);
    }
  }

  /// <summary>
  /// 前景描画用のペンを返します。
  /// </summary>
  /// <param name="context">現在の描画コンテキスト。</param>
  /// <param name="part">ペンの用途。</param>
  /// <returns>前景が見えなければ null。</returns>
  private Pen GetForegroundPen(ElementDrawFragmentContextWpf2D context, PenPart part) {
    if (!this.ForegroundPenIsVisible)
      return null;

    switch (part) {
    case PenPart.Start:
      return GetPen(context, dashes: null, width: this.offset, color: this.offsetColor, startLineCap: PenLineCap.Round, endLineCap: PenLineCap.Round, pen: ref this.foregroundStartPen);

    case PenPart.End:
      return GetPen(context, this.dashes, this.offset, this.offsetColor, startLineCap: PenLineCap.Flat, endLineCap: PenLineCap.Flat, pen: ref this.foregroundEndPen);

    case PenPart.Side:
      return GetPen(context, dashes: null, width: this.offset, color: this.offsetColor, startLineCap: PenLineCap.Round, endLineCap: PenLineCap.Flat, pen: ref this.foregroundSidePen);

    default:
      return GetPen(context, this.dashes, this.offset, this.offsetColor, startLineCap: PenLineCap.Round, endLineCap: PenLineCap.Round, pen: ref this.foregroundPen);
    }
  }

  /// <summary>
  /// 背景もしくは前景描画用のペンを返します。
  /// </summary>
  private Pen GetPen(ElementDrawFragmentContextWpf2D context, PenPart part, bool foreground) {
    return foreground ? this.GetForegroundPen(context, part) : this.GetBackgroundPen(context, part);
  }

  /// <summary>
  /// Returns null for a zero color. Otherwise it builds the pen once into the caller's cache field
  /// and returns that same instance afterwards. Reuse is valid because width, color and dashes are
  /// readonly after construction.
  /// </summary>
  private static Pen GetPen(ElementDrawFragmentContextWpf2D context, double[] dashes, double width, uint color, PenLineCap startLineCap, PenLineCap endLineCap, ref Pen pen) {
    if (color == 0)
      return null;

    if (pen == null) {
      var drawColor = context.RenderContext.CreateSolidColorBrush(CyteNo.TrendX.Framework.ColorType.ArgbToColor(color));
      pen = new Pen(drawColor.Value, width);

      pen.StartLineCap = startLineCap;
      pen.EndLineCap = endLineCap;
      pen.LineJoin = PenLineJoin.Round;

      if (dashes != null) {
        // WPF scales dash values and the offset by the pen thickness. An offset of half the first
        // dash makes the stroke begin in the middle of a dash.
        pen.DashStyle = new DashStyle(dashes, dashes[0] / 2);
        pen.DashCap = PenLineCap.Flat;
      }

      // Freezing makes the cached pen unmodifiable, so it can be handed out repeatedly.
      pen.Freeze();
    }

    return pen;
  }

  public void DrawLine(ElementDrawFragmentContextWpf2D context, Line2D line, bool capsDashStyle, System.Windows.Media.DrawingContext drawingContext = null) {
    // Caps mode applies only when both the caller and context.CapsDashStyle(this) ask for it.
    capsDashStyle = capsDashStyle && context.CapsDashStyle(this);

    var drawContext = drawingContext ?? context.DrawingContext;
    var a = line.Start;
    var b = line.End;

    if (capsDashStyle)
    {
      // Each layer is split separately, and only when its color was kept by the constructor.
      if (this.BackgroundPenIsVisible)
        this.DrawLineDashStyle(context, drawContext, (Point)a, (Point)b, false);
      if (this.ForegroundPenIsVisible)
        this.DrawLineDashStyle(context, drawContext, (Point)a, (Point)b, true);
    }
    else {
      var bg = this.GetBackgroundPen(context);
      var fg = this.GetForegroundPen(context);

      if (bg != null)
        drawContext.DrawLine(bg, (Point)a, (Point)b);
      if (fg != null)
        drawContext.DrawLine(fg, (Point)a, (Point)b);
    }
  }

  public void DrawRect(ElementDrawFragmentContextWpf2D context, Rect2D rect, bool capsDashStyle, System.Windows.Media.DrawingContext drawingContext = null) {
    capsDashStyle = capsDashStyle && context.CapsDashStyle(this);

    var drawContext = drawingContext ?? context.DrawingContext;

    if (capsDashStyle)
    {
      rect.Regulate();

      if (this.BackgroundPenIsVisible)
        this.DrawRectDashStyle(context, drawContext, (Rect)rect, false);
      if (this.ForegroundPenIsVisible)
        this.DrawRectDashStyle(context, drawContext, (Rect)rect, true);
    }
    else {
      var bg = this.GetBackgroundPen(context);
      var fg = this.GetForegroundPen(context);
      // In the normal path the rectangle is stroked as one geometry, so the dash pattern runs
      // around the corners and they join round.
      var geo = rect.GetWindowsGeometry();

      if (bg != null)
        drawContext.DrawGeometry(null, bg, geo);
      if (fg != null)
        drawContext.DrawGeometry(null, fg, geo);
    }
  }

  /// <summary>
  /// 多段線を描画します。
  /// </summary>
  /// <param name="context">現在の描画コンテキスト。</param>
  /// <param name="points">点列を指定します。</param>
  /// <param name="closes">最後の点と1番目の点を繋ぐ線を引くかどうか（3点以上のときのみ有効）。</param>
  /// <param name="capsDashStyle">破線を線分ごとに中央揃えし、両端の余りを実線で引くかどうか。</param>
  /// <param name="drawingContext">描画先のコンテキスト。指定しなかったら context.DrawingContext を使う。</param>
  public void DrawPolyline(ElementDrawFragmentContextWpf2D context, Vector2[] points, bool closes, bool capsDashStyle, DrawingContext drawingContext = null) {
    capsDashStyle = capsDashStyle && context.CapsDashStyle(this);

    // Fewer than two points draws nothing; a closing segment additionally needs at least three
    // points.
    if (points.Length < 2)
      return;

    closes = closes && points.Length >= 3;

    var drawContext = drawingContext ?? context.DrawingContext;

    if (capsDashStyle)
    {
      if (this.BackgroundPenIsVisible)
      {
        // All background segments are drawn before any foreground segment, so the foreground
        // covers the background at every vertex.
        for (int i = 1; i < points.Length; i++)
          this.DrawLineDashStyle(context, drawContext, (Point)points[i - 1], (Point)points[i], false);

        if (closes)
          this.DrawLineDashStyle(context, drawContext, (Point)points[points.Length - 1], (Point)points[0], false);
      }

      if (this.ForegroundPenIsVisible)
      {
        for (int i = 1; i < points.Length; i++)
          this.DrawLineDashStyle(context, drawContext, (Point)points[i - 1], (Point)points[i], true);

        if (closes)
          this.DrawLineDashStyle(context, drawContext, (Point)points[points.Length - 1], (Point)points[0], true);
      }
    }
    else {
      var bg = this.GetBackgroundPen(context);
      var fg = this.GetForegroundPen(context);
      // One geometry keeps the dash pattern continuous across vertices with round joins, whereas
      // caps mode restarts the pattern on each segment.
      var geo = Polyline2D.GetWindowsGeometry(points, closes);

      if (bg != null)
        drawContext.DrawGeometry(null, bg, geo);
      if (fg != null)
        drawContext.DrawGeometry(null, fg, geo);
    }
  }

  /// <summary>
  /// Picks a pen layout from the segment length. One dash period is thickness times DashesLength. A
  /// segment shorter than a period is drawn solid with round caps. If the remainder after whole
  /// periods is under one thickness, the whole segment is drawn dashed. Otherwise the segment is
  /// split: a dashed middle flanked by solid ends.
  /// </summary>
  private void DrawLineDashStyle(ElementDrawFragmentContextWpf2D context, DrawingContext drawContext, Point from, Point to, bool foreground) {
    double lineCount = foreground ? this.offset : this.width;
    double lineWidth = lineCount * this.DashesLength;

    var distX = to.X - from.X;
    var distY = to.Y - from.Y;
    var distance = System.Math.Sqrt(distX * distX + distY * distY);

    if (distance < lineWidth) {
      var pen = this.GetPen(context, PenPart.Start, foreground);
      drawContext.DrawLine(pen, from, to);
      return;
    }

    // Example: thickness 2 and dashes {3,1} give a period of 8. A length of 17 leaves 1, which is
    // under 2, so the line is drawn whole and dashed. A length of 21 leaves 5, so it is split.
    var difference = distance % lineWidth;

    if (difference < lineCount) {
      var pen = this.GetPen(context, PenPart.Center, foreground);
      drawContext.DrawLine(pen, from, to);
      return;
    }

    // Half the remainder is cut from each end along the unit direction. For length 21 that is 2.5
    // per end, leaving exactly two periods (16) dashed in the middle.
    var socX = distX / distance * difference / 2;
    var socY = distY / distance * difference / 2;
    var socPoint = new Point(from.X + socX, from.Y + socY);
    var soUpoint = new Point(to.X - socX, to.Y - socY);

    var dashPen = this.GetPen(context, PenPart.End, foreground);
    var sidePen = this.GetPen(context, PenPart.Side, foreground);
    drawContext.DrawLine(dashPen, socPoint, soUpoint);
    // Side pieces run from the outer endpoint inward: a round cap outside and a flat cap where
    // they meet the dashed middle.
    drawContext.DrawLine(sidePen, from, socPoint);
    drawContext.DrawLine(sidePen, to, soUpoint);
  }

  /// <summary>
  /// Applies the same three-way choice as DrawLineDashStyle to the rectangle's edges. The top and
  /// bottom edges are decided by Width, and the left and right edges by Height. Corner points are
  /// drawn with the solid Start or Side pens.
  /// </summary>
  private void DrawRectDashStyle(ElementDrawFragmentContextWpf2D context, DrawingContext drawContext, Rect rect, bool foreground) {
    double lineCount = foreground ? this.offset : this.width;
    double lineWidth = lineCount * this.DashesLength;

    var distX = rect.Width;
    var distY = rect.Height;

    // Point A is top-left, B top-right, C bottom-left and D bottom-right.
    var pointA = new Point(rect.Left, rect.Top);
    var pointB = new Point(rect.Left + distX, rect.Top);
    var pointC = new Point(rect.Left, rect.Top + distY);
    var pointD = new Point(rect.Left + distX, rect.Top + distY);

    if (distX < lineWidth) {
      var pen = this.GetPen(context, PenPart.Start, foreground);
      drawContext.DrawLine(pen, pointA, pointB);
      drawContext.DrawLine(pen, pointC, pointD);
    }
    else {
      var difference = distX % lineWidth;
      if (difference < lineCount) {
        var pen = this.GetPen(context, PenPart.Center, foreground);
        drawContext.DrawLine(pen, pointA, pointB);
        drawContext.DrawLine(pen, pointC, pointD);
      }
      else {
        // The horizontal remainder is split evenly, moving each corner point inward along its
        // edge.
        var halfDifference = difference / 2;
        var pointSocA = new Point(pointA.X + halfDifference, pointA.Y);
        var pointSocB = new Point(pointB.X - halfDifference, pointB.Y);
        var pointSocC = new Point(pointC.X + halfDifference, pointC.Y);
        var pointSocD = new Point(pointD.X - halfDifference, pointD.Y);

        var pen = this.GetPen(context, PenPart.End, foreground);
        var side = this.GetPen(context, PenPart.Side, foreground);
        drawContext.DrawLine(pen, pointSocA, pointSocB);
        drawContext.DrawLine(pen, pointSocC, pointSocD);
        drawContext.DrawLine(side, pointA, pointSocA);
        drawContext.DrawLine(side, pointB, pointSocB);
        drawContext.DrawLine(side, pointC, pointSocC);
        drawContext.DrawLine(side, pointD, pointSocD);
      }
    }

    if (distY < lineWidth) {
      var pen = this.GetPen(context, PenPart.Start, foreground);
      drawContext.DrawLine(pen, pointA, pointC);
      drawContext.DrawLine(pen, pointB, pointD);
    }
    else {
      var difference = distY % lineWidth;
      if (difference < lineCount) {
        var pen = this.GetPen(context, PenPart.Center, foreground);
        drawContext.DrawLine(pen, pointA, pointC);
        drawContext.DrawLine(pen, pointB, pointD);
      }
      else {
        var halfDifference = difference / 2;
        // In the vertical branch, pointSocA and pointSocB lie on the left edge, and pointSocC and
        // pointSocD on the right edge.
        var pointSocA = new Point(pointA.X, pointA.Y + halfDifference);
        var pointSocB = new Point(pointC.X, pointC.Y - halfDifference);
        var pointSocC = new Point(pointB.X, pointB.Y + halfDifference);
        var pointSocD = new Point(pointD.X, pointD.Y - halfDifference);

        var pen = this.GetPen(context, PenPart.End, foreground);
        var side = this.GetPen(context, PenPart.Side, foreground);
        drawContext.DrawLine(pen, pointSocA, pointSocB);
        drawContext.DrawLine(pen, pointSocC, pointSocD);
        drawContext.DrawLine(side, pointA, pointSocA);
        drawContext.DrawLine(side, pointC, pointSocB);
        drawContext.DrawLine(side, pointB, pointSocC);
        drawContext.DrawLine(side, pointD, pointSocD);
      }
    }
  }

  private enum PenPart {
    Center = 0,   //!< ダッシュ有り、両端丸めのペン。
    Start  = 1,   //!< ダッシュ無し、両端丸めのペン。
    End    = 2,   //!< ダッシュ有り、両端平らのペン。
    Side   = 3,   //!< ダッシュ無し、始点丸め・終点平らのペン。
  }

  /// <summary>
  /// Dash pattern in thickness units, even length, or null for a solid line.
  /// </summary>
  private readonly double[]     dashes;
  /// <summary>
  /// Background thickness; 0 when the background is hidden.
  /// </summary>
  private readonly double      width;
  /// <summary>
  /// Foreground thickness; 0 when the foreground is hidden.
  /// </summary>
  private readonly double      offset;
  /// <summary>
  /// Background color as a packed uint; 0 when hidden.
  /// </summary>
  private readonly uint        color;
  /// <summary>
  /// Foreground color as a packed uint; 0 when hidden.
  /// </summary>
  private readonly uint        offsetColor;
  /// <summary>
  /// Cache for DashesLength; 0 means not yet summed.
  /// </summary>
  private double   dashesLength;
  /// <summary>
  /// Lazily built, frozen pens, one per layer and PenPart, filled by the static GetPen through ref.
  /// </summary>
  private System.Windows.Media.Pen    backgroundPen;
  private System.Windows.Media.Pen    backgroundStartPen;
  private System.Windows.Media.Pen    backgroundEndPen;
  private System.Windows.Media.Pen    backgroundSidePen;
  private System.Windows.Media.Pen    foregroundPen;
  private System.Windows.Media.Pen    foregroundStartPen;
  private System.Windows.Media.Pen    foregroundEndPen;
  private System.Windows.Media.Pen    foregroundSidePen;
}

}
