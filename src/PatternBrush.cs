/*
 * Fills an element's geometry with a repeating line pattern through Direct2D, drawn with two pens
 * whose thickness, dash array and color are fixed at construction. CreateBrush returns a brush
 * whose callback runs DrawPattern once the element geometry is known. DrawPattern adjusts the
 * pens, asks the pattern type for a brush source, lays out tiles with PatternTiling and keeps only
 * the tiles near the viewport. Up to 1000 tiles are stroked one by one inside a layer masked by
 * the geometry. With more tiles, a single tile is rendered into a bitmap of at most 1024 by 1024
 * pixels and the geometry is filled with a wrapping bitmap brush. Both paths end in
 * ShowPrimitiveXY_Design_Stroke_Fill, which maps each segment from pattern cell coordinates into
 * render target space and strokes it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using static CyteNo.TrendX.VisualModel.Material;

/// <summary>
/// Every field is readonly and set only in the constructor, so one instance can back any number of
/// brushes returned by CreateBrush.
/// </summary>
sealed class PatternBrush : ElementBrushFragmentDirect2D1
{
    /// <summary>
    /// Pattern type that DrawPattern asks for a brush source, built from m_dash_style_length and
    /// the four m_param values.
    /// </summary>
    readonly DrawingPattern2DMaterialType m_dpme;
    /// <summary>
    /// Thicknesses of the first and second pens; DrawPattern passes copies through
    /// context.AdjustPen, so these fields keep their values.
    /// </summary>
    readonly double m_th0;
    readonly double m_th1;
    /// <summary>
    /// Dash arrays of the two pens; d2dDashes turns a null or empty array into a null dash array
    /// for the stroke style.
    /// </summary>
    readonly double[] m_dot_sp0;
    readonly double[] m_dot_sp1;
    /// <summary>
    /// Pen colors packed as ARGB; DrawPattern treats a zero top byte, the alpha, as fully
    /// transparent and skips that pen.
    /// </summary>
    readonly uint m_col0;
    readonly uint m_col1;
    readonly double m_dash_style_length;
    readonly double m_param0;
    readonly double m_param1;
    readonly double m_param2;
    readonly double m_param3;
    /// <summary>
    /// Pattern base point, per-axis scale and rotation angle handed to PatternTiling; a scale at or
    /// below RealType.TinyValue on either axis means nothing is drawn.
    /// </summary>
    readonly Vector2 m_origin;
    readonly Vector2 m_scale;
    readonly double m_rot;

    internal PatternBrush(uint stateColor, DrawingPattern2DMaterialType patternType, double penThickness0,
        double[] penDashStyle0, System.Windows.Media.Color penColor0, double penThickness1, double[] penDashStyle1,
        System.Windows.Media.Color penColor1, double dashStyleLength, double param0, double param1, double param2, double param3,
        Vector2 origin, Vector2 scale, double angle)
        : base(stateColor)
    {
        m_dpme = patternType;
        m_th0 = penThickness0;
        m_th1 = penThickness1;
        m_dot_sp0 = penDashStyle0;
        m_dot_sp1 = penDashStyle1;
        // The WPF colors are packed once here, so each draw reuses the uint values.
        m_col0 = ColorType.ToArgb(penColor0);
        m_col1 = ColorType.ToArgb(penColor1);
        m_dash_style_length = dashStyleLength;
        m_param0 = param0;
        m_param1 = param1;
        m_param2 = param2;
        m_param3 = param3;
        m_origin = origin;
        m_scale = scale;
        m_rot = angle;
        // Non-empty dash arrays are cloned, so later edits the caller makes to the passed arrays
        // cannot change this brush; null and empty arrays are kept as given.
        if (m_dot_sp0 != null && m_dot_sp0.Length > 0)
            m_dot_sp0 = (double[])m_dot_sp0.Clone();
        if (m_dot_sp1 != null && m_dot_sp1.Length > 0)
            m_dot_sp1 = (double[])m_dot_sp1.Clone();
    }
    #region DrawMask
    /// <summary>
    /// Strokes every segment once at each tile origin with a single pen. The segments are
    /// enumerated again for each origin, so the sequence has to be re-enumerable; the manual
    /// enumerator with finally disposes it the way foreach would.
    /// </summary>
    static void DrawMask
        (ElementDrawFragmentContextDirect2D1 context, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle,
        IEnumerable<object> segments, Vector2[] tileOrigins, Vector2 cellAxisX, Vector2 cellAxisY)
    {
        D2DFactory factory = context.D2dFactory;
        RenderTarget renderTarget = context.D2dRenderTarget;
        for (int origin_no = 0; origin_no < tileOrigins.Length; origin_no++)
        {
            Vector2 origin = tileOrigins[origin_no];
            IEnumerator<object> e = segments.GetEnumerator();
            try
            {
                while (e.MoveNext())
                {
                    object f = e.Current;
                    ShowPrimitiveXY_Design_Stroke_Fill
                        (factory, renderTarget, brush, strokeWidth, strokeStyle,
                        f, origin, cellAxisX, cellAxisY);
                }
            }
            finally
            {
                if (e != null) e.Dispose();
            }
        }
    }
    /// <summary>
    /// Tile-by-tile path: the first segments are drawn across all tiles with the first pen, then
    /// the second segments with the second pen, so second strokes lie on top where they overlap.
    /// </summary>
    static void DrawMask
        (ElementDrawFragmentContextDirect2D1 context, SolidColorBrush firstBrush, float firstStrokeWidth, StrokeStyle firstStrokeStyle,
        SolidColorBrush secondBrush, float secondStrokeWidth, StrokeStyle secondStrokeStyle, DrawingPattern2DMaterialType.BrushSource source,
        Vector2[] tileOrigins, Vector2 cellAxisX, Vector2 cellAxisY, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry elementGeometry)
    {
        // ジオメトリをマスクとしたレイヤー上に各タイルを描画する。
        RenderTarget renderTarget = context.D2dRenderTarget;
        Layer renderTargetLayer = null;
        try
        {
            renderTargetLayer = renderTarget.CreateLayer();
            // The layer's content bounds are made huge so they never limit drawing; only the
            // elementGeometry mask, with aliased edges, clips the tiles.
            RectF box = new RectF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
            LayerParameters renderTargetLayerParam = new LayerParameters
                (box, elementGeometry, AntiAliasMode.Aliased, Matrix3x2F.Identity, 1f, null, LayerOptions.None);
            renderTarget.PushLayer(renderTargetLayerParam, renderTargetLayer);
            IEnumerable<object> first = source.GetFirstSegments(false);
            IEnumerable<object> second = source.GetSecondSegments(false);
            if (first != null)
            {
                DrawMask
                    (context, firstBrush, firstStrokeWidth, firstStrokeStyle, first, tileOrigins, cellAxisX, cellAxisY);
            }
            if (second != null)
            {
                DrawMask
                    (context, secondBrush, secondStrokeWidth, secondStrokeStyle, second, tileOrigins, cellAxisX, cellAxisY);
            }
        }
        finally
        {
            // The layer is popped and disposed only if CreateLayer returned one, which restores
            // the render target even when drawing throws.
            if (renderTargetLayer != null)
            {
                renderTarget.PopLayer();
                renderTargetLayer.Dispose();
            }
        }
    }
    /// <summary>
    /// One bitmap pass: draws a set of segments into the tile bitmap, then fills the element
    /// geometry with the bitmap brush. The axes scale pattern units to pixels; for a bitmap 30 wide
    /// and patternOffset.X 10, axisX is (3, 0), so a segment at x = 10 lands at the bitmap's right
    /// edge.
    /// </summary>
    static void DrawMask
        (ElementDrawFragmentContextDirect2D1 context,
        SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle,
        Vector2 patternOffset, IEnumerable<object> segments,
        SizeU bitmapSize, BitmapRenderTarget bitmap, BitmapBrush bitmapBrush,
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry elementGeometry)
    {
        D2DFactory factory = context.D2dFactory;
        RenderTarget deviceRenderTarget = context.D2dRenderTarget;
        Vector2 origin = Vector2.Zero;
        Vector2 axisX = new Vector2(bitmapSize.Width / patternOffset.X, 0);
        Vector2 axisY = new Vector2(0, bitmapSize.Height / patternOffset.Y);
        try
        {
            // Clear empties the bitmap on every pass, so a second call shows only its own
            // segments; EndDraw sits in finally so the bitmap is closed even if a stroke throws.
            bitmap.BeginDraw();
            bitmap.Clear();
            {
                IEnumerator<object> ie = segments.GetEnumerator();
                try
                {
                    while (ie.MoveNext())
                    {
                        object item = ie.Current;
                        ShowPrimitiveXY_Design_Stroke_Fill
                            (factory, bitmap, brush, strokeWidth, strokeStyle,
                            item, origin, axisX, axisY);
                    }
                }
                finally
                {
                    if (ie != null) ie.Dispose();
                }
            }
        }
        finally
        {
            bitmap.EndDraw();
        }
        // Flush runs the pending fill before a following pass clears and redraws the same bitmap.
        deviceRenderTarget.FillGeometry(elementGeometry, bitmapBrush);
        deviceRenderTarget.Flush();
    }
    /// <summary>
    /// Bitmap path for more than 1000 tiles: renders one tile into an offscreen bitmap and fills
    /// the geometry with it, repeated by wrapping. The first and second segments each get their own
    /// pass, and each pass fills the geometry.
    /// </summary>
    static void DrawMask
        (ElementDrawFragmentContextDirect2D1 context,
        SolidColorBrush firstBrush, float firstStrokeWidth, StrokeStyle firstStrokeStyle,
        SolidColorBrush secondBrush, float secondStrokeWidth, StrokeStyle secondStrokeStyle, DrawingPattern2DMaterialType.BrushSource source,
        Vector2 scale, Vector2 tileOrigin, Vector2 tileAxisX, Vector2 tileAxisY, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry elementGeometry)
    {
        // 1タイル分をビットマップに描画し、繰り返しのBitmapBrushで塗りつぶす。
        RenderTarget deviceRenderTarget = context.D2dRenderTarget;
        BitmapRenderTarget bitmap = null;
        D2DBitmap tileBitmap = null;
        BitmapBrush brush = null;
        try
        {
            RenderQualityDirect2D1 qual = context.Quality;
            // Tile size in device pixels is FirstOffset times scale times SectionToDeviceScaling,
            // rounded up; FirstOffset (10, 5), scale (2, 2) and scaling 1.5 give s (20, 10) and a
            // 30 by 15 bitmap.
            Vector2 s = new Vector2(source.FirstOffset.X * scale.X, source.FirstOffset.Y * scale.Y);
            Vector2 scaled = s * context.SectionToDeviceScaling;
            SizeU size = new SizeU((uint)System.Math.Ceiling(scaled.X), (uint)System.Math.Ceiling(scaled.Y));
            // Each side is clamped to 1..1024 pixels, so a degenerate tile still gets a bitmap and
            // a large one has bounded memory.
            if (size.Width < 1) size.Width = 1;
            if (size.Width > 1024u) size.Width = 1024u;
            if (size.Height < 1) size.Height = 1;
            if (size.Height > 1024u) size.Height = 1024u;
            bitmap = deviceRenderTarget.CreateCompatibleRenderTarget(CompatibleRenderTargetOptions.None, size);
            // Bitmapのアンチエイリアスモード設定。
            qual.ApplyTo(bitmap);
            tileBitmap = bitmap.Bitmap;
            // Scaling by 1/width and 1/height maps bitmap pixels onto the unit square, and
            // FromOriginAxes maps that square onto the tile parallelogram at tileOrigin, so one
            // bitmap copy covers exactly one tile.
            Matrix2D xf = Matrix2D.Scaling(1 / (double)size.Width, 1 / (double)size.Height) *
                Matrix2D.FromOriginAxes(tileOrigin, tileAxisX, tileAxisY);
            Matrix3x2F matrix = GeometryConverter.ToDirect2D(xf);
            BrushProperties properties = new BrushProperties(1.0f, matrix);
            brush = deviceRenderTarget.CreateBitmapBrush(tileBitmap, properties);
            // Wrap repeats the bitmap beyond the single tile in both directions across the whole
            // filled geometry.
            brush.ExtendModeX = brush.ExtendModeY = ExtendMode.Wrap;
            brush.InterpolationMode = qual.BitmapInterpolationMode;
            // Pen widths are converted from world units to bitmap pixels with the horizontal ratio
            // only; width 0.5, size.Width 30 and s.X 20 give 0.75 pixels.
            firstStrokeWidth = (float)(firstStrokeWidth * (float)size.Width / s.X);
            secondStrokeWidth = (float)(secondStrokeWidth * (float)size.Width / s.X);
            {
                IEnumerable<object> first = source.GetFirstSegments(true);
                IEnumerable<object> second = source.GetSecondSegments(true);
                if (first != null)
                {
                    DrawMask
                        (context, firstBrush, firstStrokeWidth, firstStrokeStyle, source.FirstOffset, first,
                        size, bitmap, brush, elementGeometry);
                }
                if (second != null)
                {
                    DrawMask
                        (context, secondBrush, secondStrokeWidth, secondStrokeStyle, source.FirstOffset, second,
                        size, bitmap, brush, elementGeometry);
                }
            }
        }
        finally
        {
            // Brush, bitmap and render target are disposed in reverse dependency order, and only
            // those that were created.
            if (brush != null) brush.Dispose();
            if (tileBitmap != null) tileBitmap.Dispose();
            if (bitmap != null) bitmap.Dispose();
        }
    }
    #endregion
    #region DrawPattern
    /// <summary>
    /// Draws the pattern clipped to elementGeometry. Translation, when given, shifts both the
    /// pattern base point and the element position, so their difference does not depend on it.
    /// </summary>
    void DrawPattern
        (ElementDrawFragmentContextDirect2D1 context,
        Vector2 elementPosition, Vector2? translation, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry elementGeometry)
    {
        double th0 = m_th0;
        double th1 = m_th1;
        double[] dotSp0 = m_dot_sp0;
        double[] dotSp1 = m_dot_sp1;
        uint col0 = m_col0;
        uint col1 = m_col1;

        // Adjustment works on local copies through ref, so the context can change width or dashes
        // per draw without touching the fields.
        context.AdjustPen(ref th0, ref dotSp0);
        context.AdjustPen(ref th1, ref dotSp1);

        // 線幅が0か完全透明であれば描画しない。
        bool visible0 = th0 != 0 && (col0 & 0xFF000000u) != 0;
        bool visible1 = th1 != 0 && (col1 & 0xFF000000u) != 0;
        if (!visible0 && !visible1)
            return;

        // A null brush source or a scale at or below RealType.TinyValue on either axis ends
        // drawing quietly.
        DrawingPattern2DMaterialType.BrushSource m = m_dpme.CreateBrushSource(m_dash_style_length, m_param0, m_param1, m_param2, m_param3);
        if (m == null)
            return;
        if (m_scale.X <= RealType.TinyValue)
            return;
        if (m_scale.Y <= RealType.TinyValue)
            return;

        Vector2 p = m_origin;
        if (translation.HasValue)
            p += translation.Value;
        double deg = AngleType.Regulate(m_rot);
        Vector2 p0 = elementPosition;
        Vector2 p1 = p;
        if (translation.HasValue)
            p0 += translation.Value;
        Vector2 delta = p1 - p0;
        // 基点が遠い場合は、描画位置の近くへ周期単位で寄せる。
        if (System.Math.Abs(delta.X) >= 10000 || System.Math.Abs(delta.Y) >= 10000)
        {
            // When the base point is 10000 or more away on an axis, it is replaced by a point one
            // remainder of the pattern period from p0. For a nonzero angle, the rotation by -deg
            // is applied to p0 and delta before the remainder and the rotation by deg to the
            // result after.
            if (deg != 0)
            {
                Matrix2D mtrx0 = Matrix2D.Rotation(-deg);
                p0.TransformPoint(mtrx0);
                delta.TransformVector(mtrx0);
            }
            // The period is FirstOffset times scale. With deg 0, p0 (0, 0), delta (25003, 3) and
            // period (10, 10), p becomes (3, 3); C# % keeps the sign, so a delta of -25003 gives
            // -3.
            p.X = p0.X + delta.X % (m.FirstOffset.X * m_scale.X);
            p.Y = p0.Y + delta.Y % (m.FirstOffset.Y * m_scale.Y);
            if (deg != 0)
            {
                Matrix2D mtrx1 = Matrix2D.Rotation(deg);
                p.TransformPoint(mtrx1);
            }
        }

        // Supplies PatternTiling with the element geometry's bounds, either plain or under the
        // transform it passes in.
        GetElementBounds2D boundsM2Manage = matrix =>
            {
                RectF r = matrix.HasValue
                    ? elementGeometry.GetBounds(GeometryConverter.ToDirect2D(matrix.Value))
                    : elementGeometry.GetBounds();
                return new Rect2D(r.Left, r.Top, r.Width, r.Height);
            };
        Vector2 tileOrigin;
        IEnumerable<Vector2> orig;
        Vector2 tileAxisX;
        Vector2 tileAxisY;
        Vector2 cellAxisX;
        Vector2 cellAxisY;
        // Outputs the lazy sequence of tile origins plus a single tile origin and axes for the
        // bitmap path, and the cell axes that map segment coordinates within a tile.
        PatternTiling.ComputeTiling(m, p, deg, m_scale, boundsM2Manage, null,
            out tileOrigin, out orig, out tileAxisX, out tileAxisY, out cellAxisX, out cellAxisY);

        // Box built from the tile parallelogram's corners at zero, tileAxisX, tileAxisY and their
        // sum, used to test each tile against the viewport.
        Rect2D bounds = new Rect2D(Vector2.Zero, tileAxisX + tileAxisY);
        bounds.Unite(tileAxisX);
        bounds.Unite(tileAxisY);
        // The larger pen width goes to the viewport query, and half the tile box size is added to
        // the clip, shifted by the translation when present.
        Rect2D? boundsViewport = context.GetViewportClipRect(System.Math.Max(th0, th1));
        if (boundsViewport.HasValue)
        {
            Rect2D clip = boundsViewport.Value;
            clip.Inflate(bounds.Size / 2d);
            if (translation.HasValue)
                clip.Origin = clip.Origin + translation.Value;
            boundsViewport = clip;
        }
        if (boundsViewport.HasValue)
        {
            // 表示範囲と交差するタイルだけを残す。
            orig = orig
                .Select(r => new Rect2D(r + bounds.Origin, bounds.Size))
                .Where(r => r.IntersectsWith(boundsViewport.Value))
                .Select(r => r.Origin - bounds.Origin);
        }
        // Taking 1001 tells whether there are more than 1000 tiles without enumerating the whole
        // lazy sequence.
        Vector2[] lineTops = orig.Take(1001).ToArray();
        if (lineTops.Length == 0)
            return;
        // At most 1000 surviving tiles are stroked one by one; from 1001 upward the single-bitmap
        // path is used.
        bool drawEachTile = lineTops.Length <= 1000;

        DeviceRenderContext deviceContext = context.RenderContext;
        DeviceRenderTargetContext deviceRenderTarget = context.RenderTargetContext;
        SolidColorBrushValue strokeColorBrush = null;
        SolidColorBrushValue fillColorBrush = null;
        StrokeStyleValue strokeStyle = null;
        StrokeStyleValue fillStyle = null;
        try
        {
            // Both brushes and stroke styles are created even if only one pen is visible; the
            // second pen uses col1, dotSp1 and th1, and both share the line cap of the brush
            // source.
            strokeColorBrush = deviceRenderTarget.CreateSolidColorBrush(col0);
            fillColorBrush = deviceRenderTarget.CreateSolidColorBrush(col1);
            CapStyle d2dCapStyle = d2dCap(m.LineCap);
            float[] dashes0 = d2dDashes(dotSp0);
            float[] dashes1 = d2dDashes(dotSp1);
            strokeStyle = deviceContext.CreateStrokeStyle(d2dCapStyle, dashes0);
            fillStyle = deviceContext.CreateStrokeStyle(d2dCapStyle, dashes1);

            // The wrappers may be null, in which case null brushes and styles are passed down.
            SolidColorBrush strcolBrush = strokeColorBrush != null ? strokeColorBrush.Value : null;
            SolidColorBrush fillBrush = fillColorBrush != null ? fillColorBrush.Value : null;
            float totalStrokeSize = (float)th0;
            float totalFillSize = (float)th1;
            StrokeStyle strokeStyle0 = strokeStyle != null ? strokeStyle.Value : null;
            StrokeStyle fillStyle0 = fillStyle != null ? fillStyle.Value : null;
            if (drawEachTile)
            {
                DrawMask
                    (context, strcolBrush, totalStrokeSize, strokeStyle0, fillBrush, totalFillSize, fillStyle0,
                    m, lineTops, cellAxisX, cellAxisY, elementGeometry);
            }
            else
            {
                DrawMask
                    (context, strcolBrush, totalStrokeSize, strokeStyle0, fillBrush, totalFillSize, fillStyle0,
                    m, m_scale, tileOrigin, tileAxisX, tileAxisY, elementGeometry);
            }
        }
        finally
        {
            // Device resources are released in finally, so a throwing draw still disposes them.
            if (strokeColorBrush != null) strokeColorBrush.Dispose();
            if (fillColorBrush != null) fillColorBrush.Dispose();
            if (strokeStyle != null) strokeStyle.Dispose();
            if (fillStyle != null) fillStyle.Dispose();
        }
    }
    #endregion
    /// <summary>
    /// Drawing is deferred: the callback captures the context, position and translation and runs
    /// DrawPattern once the brush is given the element geometry.
    /// </summary>
    public override ElementBrushDirect2D1 CreateBrush
        (ElementDrawFragmentContextDirect2D1 context, Vector2 elementPosition, Vector2? translation)
    {
        ElementBrushDirect2D1.DrawContentCallback callback =
            elementGeometry => DrawPattern(context, elementPosition, translation, elementGeometry);
        return new ElementBrushDirect2D1(this, callback);
    }
    /// <summary>
    /// Flat and Square map to a flat cap and Round to a round cap; any other value falls through to
    /// flat.
    /// </summary>
    static CapStyle d2dCap(System.Windows.Media.PenLineCap lineCap)
    {
        switch (lineCap)
        {
            case System.Windows.Media.PenLineCap.Flat:
                return CapStyle.Flat;
            case System.Windows.Media.PenLineCap.Square:
                return CapStyle.Flat;
            case System.Windows.Media.PenLineCap.Round:
                return CapStyle.Round;
        }
        return CapStyle.Flat;
    }
    /// <summary>
    /// Null or empty gives null. An odd-length array is repeated once, so [3] becomes [3, 3] and
    /// [2, 1, 4] becomes six entries; even lengths are kept as is.
    /// </summary>
    static float[] d2dDashes(double[] source)
    {
        if (source == null)
            return null;
        if (source.Length == 0)
            return null;
        IEnumerable<float> result = source.Select(r => (float)r);
        if (source.Length % 2 != 0)
            result = result.Concat(result);
        return result.ToArray();
    }
    static void ShowVertex
                        (D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, Line2D line, Vector2 origin, Vector2 axisX, Vector2 axisY)
    {
        // The line's origin and direction are taken as cell coordinates: origin maps to origin +
        // x·axisX + y·axisY, and the direction maps linearly without the offset.
        line.Origin = origin + axisX * line.Origin.X + axisY * line.Origin.Y;
        line.Vector = axisX * line.Vector.X + axisY * line.Vector.Y;
        Point2F pd2d0 = GeometryConverter.ToDirect2D(line.Start);
        Point2F pd2d1 = GeometryConverter.ToDirect2D(line.End);
        renderTarget.DrawLine(pd2d0, pd2d1, brush, strokeWidth, strokeStyle);
    }
    static void ShowGeometry
                        (D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, EllipticalArc2D arc, Vector2 origin, Vector2 axisX, Vector2 axisY)
    {
        // The center maps like a point, the radii scale by the lengths of axisX and axisY, and the
        // rotation gains the angle of axisX.
        arc.Center = origin + axisX * arc.Center.X + axisY * arc.Center.Y;
        arc.Radius.X *= axisX.Length;
        arc.Radius.Y *= axisY.Length;
        arc.Angle = arc.Angle + axisX.Angle;
        Point2F brsh_pd2d_0 = GeometryConverter.ToDirect2D(arc.Start);
        Point2F brsh_pd2d_1 = GeometryConverter.ToDirect2D(arc.End);
        SizeF sz = GeometryConverter.ToDirect2DSize(arc.Radius);
        float angle = (float)AngleType.ToDegree(arc.Angle);
        bool isClosed = false;
        SweepDirection sweepDirection = SweepDirection.CounterClockwise;
        // A non-negative trim size sweeps clockwise and a negative one counterclockwise.
        if (arc.Trim.Size >= 0)
            sweepDirection = SweepDirection.Clockwise;
        double trim = System.Math.Abs(arc.Trim.Size);
        // A trim magnitude of π or more selects the large arc between the end points.
        if (!(trim < AngleType.Pi))
            isClosed = true;
        ArcSegment segment = new ArcSegment(brsh_pd2d_1, sz, angle, sweepDirection, isClosed ? ArcSize.Large : ArcSize.Small);
        using (PathGeometry pdgi = factory.CreatePathGeometry())
        {
            // ジオメトリを編集して登録。
            using (GeometrySink sink = pdgi.Open())
            {
                // The figure is hollow and open, so the arc is only stroked, never filled or
                // closed back to its start.
                sink.BeginFigure(brsh_pd2d_0, FigureBegin.Hollow);
                sink.AddArc(segment);
                sink.EndFigure(FigureEnd.Open);
                sink.Close();
            }
            renderTarget.DrawGeometry(pdgi, brush, strokeWidth, strokeStyle);
        }
    }


    static void ShowGeometry
                        (D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle, Ellipse2D ellipse2D, Vector2 origin, Vector2 axisX, Vector2 axisY)
    {
        // Mapped into the cell frame in the same way as elliptical arcs.
        ellipse2D.Center = origin + axisX * ellipse2D.Center.X + axisY * ellipse2D.Center.Y;
        ellipse2D.Radius.X *= axisX.Length;
        ellipse2D.Radius.Y *= axisY.Length;
        ellipse2D.Angle = ellipse2D.Angle + axisX.Angle;
        Point2F brsh_pd2d_0 = GeometryConverter.ToDirect2D(ellipse2D.Center);
        Point2F sz = GeometryConverter.ToDirect2D(ellipse2D.Radius);
        float angle = (float)AngleType.ToDegree(ellipse2D.Angle);
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse ellipse = new
            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse(brsh_pd2d_0, sz.X, sz.Y);
        // The axis-aligned ellipse is turned by the combined angle around its own center through a
        // transformed geometry, then only stroked.
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F mat = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F.Rotation(angle, brsh_pd2d_0);
        EllipseGeometry gi = null;
        TransformedGeometry gi2 = null;
        try
        {
            gi = factory.CreateEllipseGeometry(ellipse);
            gi2 = factory.CreateTransformedGeometry(gi, mat);
            renderTarget.DrawGeometry(gi2, brush, strokeWidth, strokeStyle);
        }
        finally
        {
            // Both geometries are disposed in finally even when drawing throws.
            if (gi != null)
                gi.Dispose();
            if (gi2 != null)
                gi2.Dispose();
        }
    }

    /// <summary>
    /// Dispatches on the runtime type of each segment to the line, arc or ellipse renderer; a
    /// segment of any other type draws nothing.
    /// </summary>
    static void ShowPrimitiveXY_Design_Stroke_Fill
        (D2DFactory factory, RenderTarget renderTarget, SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle,
        object segment, Vector2 origin, Vector2 axisX, Vector2 axisY)
    {
        if (segment is Line2D)
        {
            Line2D e2d = (Line2D)segment;
            ShowVertex(factory, renderTarget, brush, strokeWidth, strokeStyle, e2d, origin, axisX, axisY);
            return;
        }
        if (segment is EllipticalArc2D)
        {
            EllipticalArc2D e2d = (EllipticalArc2D)segment;
            ShowGeometry(factory, renderTarget, brush, strokeWidth, strokeStyle, e2d, origin, axisX, axisY);
            return;
        }
        if (segment is Ellipse2D)
        {
            Ellipse2D e2d = (Ellipse2D)segment;
            ShowGeometry(factory, renderTarget, brush, strokeWidth, strokeStyle, e2d, origin, axisX, axisY);
            return;
        }
    }
}
