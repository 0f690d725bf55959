/*
 * Fills a GDI+ path area with a pattern of lines stroked by up to two pens, each built from its
 * own thickness, dash array and colour. CreateBrush hands DrawContent to ElementBrushGdi2D as its
 * draw callback. DrawContent adjusts the pens through the draw context and asks the material type
 * for a brush source. It then places the pattern origin, gets the tile origins from PatternTiling
 * and drops tiles outside the viewport. A small tile count strokes the cached paths once per tile
 * inside a clip of the element path; a larger count paints one cell into a bitmap and tiles it
 * with a TextureBrush. PatternCache turns the brush source's segments into GraphicsPaths: a source
 * that is not closed reuses the per-instance cache across draws, while a closed source gets a
 * fresh cache that is disposed after the draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using static CyteNo.TrendX.VisualModel.Material;
using ColorConverter = CyteNo.TrendX.Graphics.Gdi.ColorConverter;
using LineCap = System.Drawing.Drawing2D.LineCap;

internal sealed class DashedPatternBrush : ElementBrushFragmentGdi2D
{
    //--------------------------------------------------------------------------------

    internal DashedPatternBrush(
        UInt32 stateColor,
        DrawingPattern2DMaterialType materialType,
        Double penThickness0,
        Double[] penDashStyle0,
        System.Windows.Media.Color penColor0,
        Double penThickness1,
        Double[] penDashStyle1,
        System.Windows.Media.Color penColor1,
        Double dashStyleLength,
        Double param0,
        Double param1,
        Double param2,
        Double param3,
        Vector2 origin,
        Vector2 scale,
        Double angle)
        : base(stateColor)
    {
        // Both colours are stored as packed ARGB values and turned back into GDI colours in
        // DrawContent.
        this.materialType = materialType;

        this.penThickness0 = penThickness0;
        this.penThickness1 = penThickness1;
        this.penDashStyle0 = penDashStyle0;
        this.penDashStyle1 = penDashStyle1;
        this.penColor0 = penColor0.ToArgb();
        this.penColor1 = penColor1.ToArgb();
        this.dashStyleLength = dashStyleLength;
        this.param0 = param0;
        this.param1 = param1;
        this.param2 = param2;
        this.param3 = param3;
        this.origin = origin;
        this.scale = scale;
        this.angle = angle;

        // Non-empty dash arrays are cloned, so later changes to the caller's arrays do not alter
        // this brush; null or empty arrays are kept as passed.
        if (this.penDashStyle0 != null
            && this.penDashStyle0.Length != 0)
            this.penDashStyle0 = (Double[])this.penDashStyle0.Clone();
        if (this.penDashStyle1 != null
            && this.penDashStyle1.Length != 0)
            this.penDashStyle1 = (Double[])this.penDashStyle1.Clone();
    }
    private readonly DrawingPattern2DMaterialType materialType;
    private readonly Double penThickness0;
    private readonly Double penThickness1;
    private readonly Double[] penDashStyle0;
    private readonly Double[] penDashStyle1;
    private readonly UInt32 penColor0;
    private readonly UInt32 penColor1;
    private readonly Double dashStyleLength;
    private readonly Double param0;
    private readonly Double param1;
    private readonly Double param2;
    private readonly Double param3;
    private readonly Vector2 origin;
    private readonly Vector2 scale;
    private readonly Double angle;

    /// <summary>
    /// Used only for brush sources that are not closed. It is built at most once, so its paths keep
    /// the brush source and draw flag of the first draw that used it.
    /// </summary>
    private readonly PatternCache patternCache = new PatternCache();

    //--------------------------------------------------------------------------------

    private static Single[] ToDashPattern(Double[] dashes)
    {
        // A null or empty array gives null, which leaves the pen solid.
        if (dashes == null
            || dashes.Length == 0)
            return null;

        var pattern = dashes
            .Select((value) => (Single)value);
        // An odd-length pattern is repeated once to get an even count, so {4, 2, 1} becomes {4, 2,
        // 1, 4, 2, 1}.
        if (dashes.Length % 2 != 0)
            pattern = pattern.Concat(pattern);

        return pattern.ToArray();
    }

    //--------------------------------------------------------------------------------

    private static void DrawLine(Graphics graphics, Pen pen, GraphicsPath path, Vector2 offset, Vector2 xAxis, Vector2 yAxis)
    {
        // The matrix maps the cell-local path by the given offset and axes. The cached path is
        // cloned because GraphicsPath.Transform changes the path it is called on.
        var matrix = Matrix2D.FromOriginAxes(offset, xAxis, yAxis).ToGdi();

        using (matrix)
        using (var path2 = (GraphicsPath)path.Clone())
        {
            path2.Transform(matrix);

            graphics.DrawPath(pen, path2);
        }
    }
    /// <summary>
    /// Strokes one transformed copy of the same path at each tile origin.
    /// </summary>
    private static void DrawLine(ElementDrawFragmentContextGdi2D context, Pen pen, GraphicsPath path, Vector2[] origins, Vector2 xAxis, Vector2 yAxis)
    {
        var graphics = context.Graphics;

        foreach (var origin in origins)
            DrawLine(graphics, pen, path, origin, xAxis, yAxis);
    }
    private static void DrawLine(ElementDrawFragmentContextGdi2D context, Pen sectionDashPen, Pen secondarySectionDashPen, PatternCache cache, Vector2[] origins, Vector2 xAxis, Vector2 yAxis, GraphicsPath clipPath)
    {
        var graphics = context.Graphics;

        // The graphics state is saved before narrowing the clip to the element path and restored
        // in finally. This keeps the clip from leaking into later drawing, even when a stroke
        // throws.
        var state = graphics.Save();

        try
        {
            // The region is only needed for the IntersectClip call, so it is disposed straight
            // after.
            using (var clipRegion = new Region(clipPath))
                graphics.IntersectClip(clipRegion);

            var primaryPath = cache.PrimaryPath;
            var secondaryPath = cache.SecondaryPath;

            // A null path means the brush source gave no segments for that pen, so that pass is
            // skipped.
            if (primaryPath != null)
                DrawLine(context, sectionDashPen, primaryPath, origins, xAxis, yAxis);
            if (secondaryPath != null)
                DrawLine(context, secondarySectionDashPen, secondaryPath, origins, xAxis, yAxis);
        }
        finally
        {
            graphics.Restore(state);
        }
    }

    //--------------------------------------------------------------------------------

    private static void TextureFill(ElementDrawFragmentContextGdi2D context, Pen sectionDashPen, Vector2 cellSize, GraphicsPath path, Size size, Bitmap image, Matrix matrix, GraphicsPath clipPath)
    {
        // Renders one pattern cell into the bitmap. Each call clears it first, so the primary and
        // secondary lines are painted and filled in separate passes. The axes scale cell units to
        // pixels: a cell of (10, 5) in a 40×20 image gives axes (4, 0) and (0, 4).
        using (var graphics = Graphics.FromImage(image))
        {
            context.Quality.ApplyTo(graphics);

            graphics.Clear(Color.Transparent);

            var origin = Vector2.Zero;
            var xAxis = new Vector2(size.Width / cellSize.X, (double)0);
            var yAxis = new Vector2((double)0, size.Height / cellSize.Y);

            DrawLine(graphics, sectionDashPen, path, origin, xAxis, yAxis);
        }
        // The bitmap is tiled with WrapMode.Tile, and the brush transform places each tile, so
        // filling clipPath repeats the cell over the whole element.
        using (var brush = new TextureBrush(image, WrapMode.Tile))
        {
            brush.Transform = matrix;

            var graphics = context.Graphics;
            graphics.FillPath(brush, clipPath);
        }
    }
    private static void TextureFill2(ElementDrawFragmentContextGdi2D context, Pen sectionDashPen, Pen secondarySectionDashPen, PatternCache cache, Vector2 scale, Vector2 origin, Vector2 xAxis, Vector2 yAxis, GraphicsPath clipPath)
    {
        // The cell size is scaled by the pattern scale and then by the section-to-device factor to
        // get the bitmap size in pixels.
        var size = new Vector2(cache.CellSize.X * scale.X, cache.CellSize.Y * scale.Y);
        var deviceSize = size * context.SectionToDeviceScaling;

        var imageSize = new Size(
            (int)System.Math.Ceiling(deviceSize.X),
            (int)System.Math.Ceiling(deviceSize.Y));
        // Each side is rounded up and clamped to 1..1024 pixels, so a device size of 2.3 × 1500
        // gives a 3 × 1024 bitmap.
        if (imageSize.Width < 1)
        {
            imageSize.Width = 1;
        }
        else if (imageSize.Width > 1024)
        {
            imageSize.Width = 1024;
        }
        if (imageSize.Height < 1)
        {
            imageSize.Height = 1;
        }
        else if (imageSize.Height > 1024)
        {
            imageSize.Height = 1024;
        }

        using (var image = new Bitmap(imageSize.Width, imageSize.Height))
        {
            // The reciprocal image size is combined with the origin-and-axes matrix, so the
            // bitmap's pixel extent becomes one texture cell in place.
            var matrix = (Matrix2D.Scaling(
                (double)1 / imageSize.Width,
                (double)1 / imageSize.Height)
                * Matrix2D.FromOriginAxes(origin, xAxis, yAxis)).ToGdi();

            // Pen widths are converted to pixels by the x ratio only, for both pens. For example,
            // width 0.5 with size.X 10 and a 40-pixel image gives 2. The pens belong to
            // DrawContent, which disposes them.
            sectionDashPen.Width = (Single)(sectionDashPen.Width * imageSize.Width / size.X);
            secondarySectionDashPen.Width = (Single)(secondarySectionDashPen.Width * imageSize.Width / size.X);

            var primaryPath = cache.PrimaryPath;
            var secondaryPath = cache.SecondaryPath;

            if (primaryPath != null)
                TextureFill(context, sectionDashPen, cache.CellSize, primaryPath, imageSize, image, matrix, clipPath);
            if (secondaryPath != null)
                TextureFill(context, secondarySectionDashPen, cache.CellSize, secondaryPath, imageSize, image, matrix, clipPath);
        }
    }

    //--------------------------------------------------------------------------------

    private void DrawContent(ElementDrawFragmentContextGdi2D context, Vector2 rectOrigin, Vector2? rectMove, GraphicsPath path)
    {
        // Thicknesses and dash arrays are copied to locals, so AdjustPen can change them for this
        // context without touching the fields.
        var dashCycle = this.penThickness0;
        var secondaryDashCycle = this.penThickness1;

        var dashPattern = this.penDashStyle0;
        var secondaryDashPattern = this.penDashStyle1;

        var startColor = ColorConverter.ToGdiColor(this.penColor0);
        var endColor = ColorConverter.ToGdiColor(this.penColor1);

        context.AdjustPen(ref dashCycle, ref dashPattern);
        context.AdjustPen(ref secondaryDashCycle, ref secondaryDashPattern);

        // Nothing can show when each pen is either zero-width or fully transparent.
        if ((dashCycle == (Double)0 || startColor.A == 0)
            && (secondaryDashCycle == (Double)0 || endColor.A == 0))
            return;

        var brushSource = this.materialType.CreateBrushSource(
            this.dashStyleLength,
            this.param0,
            this.param1,
            this.param2,
            this.param3);
        if (brushSource == null)
            return;

        // A scale at or below the tiny value on either axis would give a degenerate cell, so
        // nothing is drawn.
        if (this.scale.X <= RealType.TinyValue
            || this.scale.Y <= RealType.TinyValue)
            return;

        //--------------------------------------------------------------------------------

        var origin = this.origin;
        // The optional move shifts the pattern origin and the rectangle position alike, so their
        // difference stays the same.
        if (rectMove.HasValue)
            origin += rectMove.Value;

        var angle = AngleType.Regulate(this.angle);

        var rectPosition = rectOrigin;
        if (rectMove.HasValue)
            rectPosition += rectMove.Value;

        // An origin 10000 or more units from the rectangle on either axis is pulled to within one
        // scaled cell of it. This is done in the pattern's unrotated frame, with Rotation(-angle)
        // before and Rotation(angle) after. For example, a move.X of 25003 with a scaled cell
        // width of 10 leaves 3. C#'s % keeps the sign of the dividend, so -25003 leaves -3.
        var move = origin - rectPosition;
        if (System.Math.Abs(move.X) >= 10000
            || System.Math.Abs(move.Y) >= 10000)
        {
            if (angle != (Double)0)
            {
                var matrix = Matrix2D.Rotation(-angle);

                rectPosition.TransformPoint(matrix);
                move.TransformVector(matrix);
            }

            origin.X = rectPosition.X + move.X % (brushSource.FirstOffset.X * this.scale.X);
            origin.Y = rectPosition.Y + move.Y % (brushSource.FirstOffset.Y * this.scale.Y);

            if (angle != (Double)0)
            {
                var matrix = Matrix2D.Rotation(angle);

                origin.TransformPoint(matrix);
            }
        }

        //--------------------------------------------------------------------------------

        var localBounds = default(Rect2D);
        var clipRect = (Rect2D?)null;

        // Lets ComputeTiling measure the element path, either untransformed or under a given
        // transform.
        GetElementBounds2D getBounds = (transform) =>
        {
            var bounds = transform.HasValue
                ? path.GetBounds(transform.Value.ToGdi())
                : path.GetBounds();

            return new Rect2D(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
        };

        Vector2 textureOrigin;
        IEnumerable<Vector2> origins;
        Vector2 textureXAxis;
        Vector2 textureYAxis;
        Vector2 lineXAxis;
        Vector2 lineYAxis;

        PatternTiling.ComputeTiling(
            brushSource,
            origin,
            angle,
            this.scale,
            getBounds,
            (Matrix2D?)null,
            out textureOrigin,
            out origins,
            out textureXAxis,
            out textureYAxis,
            out lineXAxis,
            out lineYAxis);

        // The box covers the parallelogram spanned by the two texture axes from zero: zero, both
        // axes and their sum.
        localBounds = new Rect2D(Vector2.Zero, textureXAxis + textureYAxis);
        localBounds.Unite(textureXAxis);
        localBounds.Unite(textureYAxis);

        // The viewport clip, widened by the thicker pen, is inflated by half a cell box and
        // shifted by the move. Tiles whose cell box misses it are dropped; the filter runs lazily
        // when origins is enumerated.
        clipRect = context.GetViewportClipRect(System.Math.Max(dashCycle, secondaryDashCycle));
        if (clipRect.HasValue)
        {
            var viewport = clipRect.Value;
            viewport.Inflate(localBounds.Size / 2);
            if (rectMove.HasValue)
                viewport.Origin = viewport.Origin + rectMove.Value;

            clipRect = viewport;
        }
        if (clipRect.HasValue)
        {
            origins = origins
                .Select((offset) => new Rect2D(offset + localBounds.Origin, localBounds.Size))
                .Where((bounds) => bounds.IntersectsWith(clipRect.Value))
                .Select((bounds) => bounds.Origin - localBounds.Origin);
        }

        //--------------------------------------------------------------------------------

        var count = context.IsStill ? 100000 : 1000;

        // One origin more than the limit is taken, only to find out whether the limit is exceeded.
        var total = origins
            .Take(count + 1)
            .ToArray();
        if (total.Length == 0)
            return;

        // Up to the limit, each tile is stroked directly; above it, the texture fill is used.
        var singleton = total.Length <= count;

        PatternCache cache = null;
        Pen sectionDashPen = null;
        Pen secondarySectionDashPen = null;

        try
        {
            // A closed source gets its own cache, which is disposed in finally; other sources
            // share the instance cache. The draw flag passed is true only on the texture path.
            cache = brushSource.IsClosed
                ? new PatternCache()
                : this.patternCache;
            cache.InitializeLocked(brushSource, !singleton);

            var sectionDashLineWidth = (Single)dashCycle;
            var secondarySectionDashLineWidth = (Single)secondaryDashCycle;

            var dashes = ToDashPattern(dashPattern);
            var secondaryDashes = ToDashPattern(secondaryDashPattern);

            sectionDashPen = new Pen(startColor, sectionDashLineWidth);
            secondarySectionDashPen = new Pen(endColor, secondarySectionDashLineWidth);

            // Both pens take the cap from the cache, which stays Flat unless the source asks for
            // Round.
            sectionDashPen.StartCap = secondarySectionDashPen.StartCap =
                sectionDashPen.EndCap = secondarySectionDashPen.EndCap =
                cache.LineCapStyle;

            if (dashes != null)
            {
                sectionDashPen.DashPattern = dashes;
                // Each dash pattern starts halfway through its first dash.
                sectionDashPen.DashOffset = dashes[0] / 2f;
            }
            if (secondaryDashes != null)
            {
                secondarySectionDashPen.DashPattern = secondaryDashes;
                secondarySectionDashPen.DashOffset = secondaryDashes[0] / 2f;
            }

            if (singleton)
                DrawLine(context, sectionDashPen, secondarySectionDashPen, cache, total, lineXAxis, lineYAxis, path);
            else
                TextureFill2(context, sectionDashPen, secondarySectionDashPen, cache, this.scale, textureOrigin, textureXAxis, textureYAxis, path);
        }
        finally
        {
            // The pens are disposed whether or not drawing succeeded, and so is the cache when it
            // was made for this call only.
            if (sectionDashPen != null)
                sectionDashPen.Dispose();
            if (secondarySectionDashPen != null)
                secondarySectionDashPen.Dispose();
            if (cache != null
                && brushSource.IsClosed)
                cache.Dispose();
        }
    }

    //--------------------------------------------------------------------------------

    public override ElementBrushGdi2D CreateBrush(ElementDrawFragmentContextGdi2D context, Vector2 rectOrigin, Vector2? rectMove)
    {
        // DrawContent is bound to this instance, so each brush draws with this fragment's stored
        // pen and pattern settings.
        return new ElementBrushGdi2D(this, new ElementBrushGdi2D.DrawContent(this.DrawContent), rectOrigin, rectMove);
    }

    //--------------------------------------------------------------------------------

    private sealed class PatternCache : IDisposable
    {
        /// <summary>
        /// These are set by Initialize from the brush source: CellSize from FirstOffset and Offset
        /// from SecondOffset.
        /// </summary>
        public Boolean IsClosed;
        public Vector2 Offset;
        public Vector2 CellSize;
        public LineCap LineCapStyle;
        public GraphicsPath PrimaryPath;
        public GraphicsPath SecondaryPath;

        /// <summary>
        /// The flag is volatile because it is read outside the lock as the fast path of
        /// InitializeLocked.
        /// </summary>
        private volatile Boolean initialized;
        private Boolean disposed;
        private SpinLock spinLock = new SpinLock(false);

        /// <summary>
        /// The finalizer runs the same cleanup for a cache that was never disposed explicitly.
        /// </summary>
        ~PatternCache()
        {
            this.Dispose(false);
        }

        //--------------------------------------------------------------------------------

        private static GraphicsPath CreatePath(IEnumerable<Object> segments)
        {
            // A null segment list yields a null path, which callers treat as "no lines for this
            // pen".
            if (segments == null)
                return null;

            var path = new GraphicsPath();

            foreach (var segment in segments)
            {
                // Each segment starts a new figure, so consecutive lines are not joined. Segments
                // of any type other than line, elliptical arc or ellipse are skipped.
                path.StartFigure();

                if (segment is Line2D)
                {
                    var line = (Line2D)segment;

                    path.AddLine(line.Start.ToGdi(), line.End.ToGdi());
                }
                else if (segment is EllipticalArc2D)
                {
                    var arc = (EllipticalArc2D)segment;
                    var ellipse = arc.GetEllipse();

                    // Arc trim angles are converted from the stored unit to the degrees that GDI+
                    // expects.
                    path.AddArc(
                        ellipse.Bounds.ToGdi(),
                        (Single)AngleType.ToDegree(arc.Trim.Origin),
                        (Single)AngleType.ToDegree(arc.Trim.Size));
                }
                else if (segment is Ellipse2D)
                {
                    var ellipse = (Ellipse2D)segment;

                    path.AddEllipse(ellipse.Bounds.ToGdi());
                }
            }

            return path;
        }

        //--------------------------------------------------------------------------------

        private void Initialize(DrawingPattern2DMaterialType.BrushSource source, Boolean shouldDraw)
        {
            this.IsClosed = source.IsClosed;
            this.Offset = source.SecondOffset;
            this.CellSize = source.FirstOffset;

            // A cap other than Flat or Round leaves the current cap unchanged.
            switch (source.LineCap)
            {
                case System.Windows.Media.PenLineCap.Flat:
                    this.LineCapStyle = LineCap.Flat;
                    break;
                case System.Windows.Media.PenLineCap.Round:
                    this.LineCapStyle = LineCap.Round;
                    break;
            }

            var firstSegments = source.GetFirstSegments(shouldDraw);
            var secondSegments = source.GetSecondSegments(shouldDraw);

            this.PrimaryPath = CreatePath(firstSegments);
            this.SecondaryPath = CreatePath(secondSegments);
        }

        internal void InitializeLocked(DrawingPattern2DMaterialType.BrushSource source, Boolean shouldDraw)
        {
            // The flag is checked again inside the lock, so a thread that waited does not build
            // the paths a second time.
            if (this.initialized)
                return;

            LockUtility.Lock(ref this.spinLock, () =>
            {
                if (this.initialized)
                    return;

                this.Initialize(source, shouldDraw);
                this.initialized = true;
            });
        }

        //--------------------------------------------------------------------------------

        private void Dispose(Boolean disposing)
        {
            // The paths are freed and the flag is cleared, so a later InitializeLocked call would
            // rebuild them.
            if (this.PrimaryPath != null)
                this.PrimaryPath.Dispose();
            if (this.SecondaryPath != null)
                this.SecondaryPath.Dispose();

            this.initialized = false;
        }

        public void Dispose()
        {
            // The disposed flag makes repeat calls do nothing, and suppressing finalization stops
            // the finalizer from freeing the paths a second time.
            if (this.disposed)
                return;

            this.disposed = true;
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
