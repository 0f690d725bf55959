/*
 * Draws chart elements through Direct2D: one fragment fills and outlines a single rectangle,
 * another strokes a list of line segments and then draws a cached bitmap at each tracker position.
 * Every drawn item follows the same pattern: ask the context for a translation near the item's
 * center, push the negated translation, shift the item's coordinates by the same amount, draw, and
 * pop the transform in a finally block. That keeps the transform stack balanced even when drawing
 * throws. Brushes and pens are created from the context for each draw and disposed afterwards.
 */
using System;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

#region 矩形描画フラグメント

/// <summary>
/// Fills and outlines one rectangle, using a brush and pen built on every draw from the stored
/// brush and pen fragments.
/// </summary>
internal sealed class RectBrushPenFragmentDirect2D1 :
    ElementDrawFragmentDirect2D1 {

    private readonly ElementBrushFragmentDirect2D1 brushFragment;
    private readonly ElementPenFragmentDirect2D1 penFragment;
    private readonly Rect2D rect;

    public RectBrushPenFragmentDirect2D1(
        ElementBrushFragmentDirect2D1 _brushFragment,
        ElementPenFragmentDirect2D1 _penFragment,
        Rect2D _rect) {
        this.brushFragment = _brushFragment;
        this.penFragment = _penFragment;
        this.rect = _rect;
    }

    /// <summary>
    /// Hands the brush-and-pen object three callbacks: a fill, a stroke, and a factory for
    /// rectangle geometry. The geometry exists only if the factory callback runs, and the finally
    /// block disposes it whenever it was created.
    /// </summary>
    private static void drawInternal(
        ElementDrawFragmentContextDirect2D1 _context,
        ElementBrushAndPenDirect2D1 _brushAndPen,
        Rect2D _rect) {

        RectF rect = GeometryConverter.ToDirect2D(_rect);
        D2DFactory factory = _context.D2dFactory;
        RenderTarget renderTarget = _context.D2dRenderTarget;
        Geometry geometry = null;

        try {
            _brushAndPen.Draw(
                _context,
                delegate(Brush _brush) {
                    renderTarget.FillRectangle(rect, _brush);
                },
                delegate(SolidColorBrush _brush, float _thickness, StrokeStyle _style) {
                    renderTarget.DrawRectangle(
                        rect,
                        _brush,
                        _thickness,
                        _style);
                },
                delegate {

                    // Kept in the captured local so the finally block can release it once the
                    // brush-and-pen's Draw returns or throws.
                    geometry =
                        factory.CreateRectangleGeometry(rect);

                    return geometry;
                });

        } finally {
            if (geometry != null) {
                geometry.Dispose();
            }
        }
    }

    public override void Draw(ElementDrawFragmentContextDirect2D1 _context) {

        Vector2 center = this.rect.Center;
        // A null translation means no transform is pushed and the rectangle is drawn at its stored
        // coordinates.
        Vector2? translation = _context.GetSuitableTranslation(center);

        ElementBrushAndPenDirect2D1 brushAndPen =
            _context.CreateBrushAndPen(
                this.brushFragment,
                this.penFragment,
                center,
                translation);

        // Nothing has been pushed yet, so returning here leaves the transform stack untouched.
        if (brushAndPen == null) {
            return;
        }

        Rect2D rect = this.rect;

        try {

            // The push happens inside the outer try, so the brush and pen are still disposed if
            // anything below fails. The inner finally pops only when a push was made.
            if (translation != null) {
                _context.PushTransform(-(translation.Value));

                Vector2 translation2 = translation.Value;
                // The offset added to the origin is the opposite of the pushed offset, so the two
                // cancel when the pushed transform is a translation.
                rect.Origin += translation2;
            }

            try {
                RectBrushPenFragmentDirect2D1.drawInternal(
                    _context,
                    brushAndPen,
                    rect);

            } finally {
                if (translation != null) {
                    _context.PopTransform();
                }
            }

        } finally {
            ((IDisposable)brushAndPen)?.Dispose();
        }
    }
}

#endregion

#region 線描画フラグメント

/// <summary>
/// Strokes a set of line entries with one shared pen, then draws a bitmap marker pointWidth wide
/// and high at each tracker entry.
/// </summary>
internal sealed class MarkerLineFragmentDirect2D1 :
    ElementDrawFragmentDirect2D1 {

    private readonly TrackerBitmapCache bitmapCache;
    private readonly ElementPenFragmentDirect2D1 penFragment;
    private readonly float pointWidth;
    private readonly DrawEntries.TrackerEntry[] trackers;
    private readonly DrawEntries.LineEntry[] lines;

    public MarkerLineFragmentDirect2D1(
        TrackerBitmapCache _bitmapCache,
        ElementPenFragmentDirect2D1 _penFragment,
        double _pointWidth,
        DrawEntries.TrackerEntry[] _trackers,
        DrawEntries.LineEntry[] _lines) {
        this.bitmapCache = _bitmapCache;
        this.penFragment = _penFragment;
        // Narrowed to float because the Direct2D rectangle that sizes each marker takes float
        // coordinates.
        this.pointWidth = (float)_pointWidth;
        this.trackers = _trackers;
        this.lines = _lines;
    }

    /// <summary>
    /// Strokes the segment from start to end. The pen supplies the brush, thickness and stroke
    /// style through the callback.
    /// </summary>
    private static void drawInternal(
        ElementDrawFragmentContextDirect2D1 _context,
        ElementPenDirect2D1 _pen,
        Line2D _line) {

        Point2F point0 = GeometryConverter.ToDirect2D(_line.Start);
        Point2F point1 = GeometryConverter.ToDirect2D(_line.End);
        RenderTarget renderTarget = _context.D2dRenderTarget;

        _pen.Draw(
            _context,
            delegate(SolidColorBrush _brush, float _thickness, StrokeStyle strokeStyle) {
                renderTarget.DrawLine(
                    point0,
                    point1,
                    _brush,
                    _thickness,
                    strokeStyle);
            });
    }

    /// <summary>
    /// Applies the translate, draw and pop pattern to each line separately, so every segment gets a
    /// translation chosen from its own center.
    /// </summary>
    private void drawInternal2(
        ElementDrawFragmentContextDirect2D1 _context,
        ElementPenDirect2D1 _pen,
        Line2D _line) {

        Vector2 center = _line.Center;
        Vector2? translation = _context.GetSuitableTranslation(center);

        if (translation != null) {
            _context.PushTransform(-(translation.Value));

            Vector2 translation2 = translation.Value;
            _line.Origin += translation2;
        }

        try {

            MarkerLineFragmentDirect2D1.drawInternal(
                _context,
                _pen,
                _line);

        } finally {
            if (translation != null) {
                _context.PopTransform();
            }
        }
    }

    /// <summary>
    /// Lines are drawn before trackers, so marker bitmaps paint over the lines. One pen serves
    /// every line and is disposed once after the loop. A null line array or a null pen skips the
    /// lines, and a null tracker array skips the markers.
    /// </summary>
    public override void Draw(ElementDrawFragmentContextDirect2D1 _context) {

        if (this.lines != null) {
            ElementPenDirect2D1 pen = _context.CreatePen(this.penFragment);

            if (pen != null) {
                try {

                    foreach (DrawEntries.LineEntry line in this.lines) {
                        this.drawInternal2(_context, pen, line.Line);
                    }

                } finally {
                    ((IDisposable)pen)?.Dispose();
                }
            }
        }

        if (this.trackers != null) {

            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget d2dRenderTarget =
                _context.D2dRenderTarget;

            foreach (DrawEntries.TrackerEntry tracker in this.trackers) {

                // Each tracker's bitmap is looked up in the cache against the current render
                // target.
                D2DBitmap bitmap = this.bitmapCache.GetBitmap(
                    d2dRenderTarget,
                    tracker.Tracker);

                this.draw(
                    _context,
                    bitmap,
                    (Vector2)tracker.Position);
            }
        }
    }

    /// <summary>
    /// Uses the same translate, draw and pop pattern as the lines, centered on the marker position.
    /// </summary>
    private void draw(
        ElementDrawFragmentContextDirect2D1 _context,
        D2DBitmap _bitmap,
        Vector2 _position) {

        Vector2? translation = _context.GetSuitableTranslation(_position);

        if (translation != null) {
            _context.PushTransform(-(translation.Value));

            _position += translation.Value;
        }

        try {

            this.drawBitmap(
                _context,
                _bitmap,
                _position);

        } finally {
            if (translation != null) {
                _context.PopTransform();
            }
        }
    }

    /// <summary>
    /// Builds a square of side pointWidth centered on the position. For pointWidth 8 at (100, 50)
    /// the rectangle runs from (96, 46) to (104, 54). The bitmap is drawn at full opacity with the
    /// context's interpolation mode.
    /// </summary>
    private void drawBitmap(
        ElementDrawFragmentContextDirect2D1 _context,
        D2DBitmap _bitmap,
        Vector2 _position) {

        Point2F position = GeometryConverter.ToDirect2D(_position);

        RectF rect = new RectF(
            position.X - this.pointWidth / 2,
            position.Y - this.pointWidth / 2,
            position.X + this.pointWidth / 2,
            position.Y + this.pointWidth / 2);

        _context.D2dRenderTarget.DrawBitmap(
            _bitmap,
            1,
            _context.Quality.BitmapInterpolationMode,
            rect);
    }
}

#endregion
