/*
 * Fills a geometry with parallel, periodically repeated lines for Direct2D, with one family of
 * lines per DrawnLine. CreateBrush wraps a delegate that takes a geometry and runs
 * DrawLinesInCore. DrawLinesInCore passes each line attribute to DrawOneLines and shares one Layer
 * reference across all of them. DrawOneLines prepares the pen, gets a grid origin and a line set
 * from LineGridBuilder, and removes lines that miss the viewport clip. Up to 100 remaining lines
 * are stroked directly inside a layer masked by the geometry; more than 100 switch to filling the
 * geometry with a tiled bitmap brush that holds a single line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

/// <summary>
/// 2次元用の線分の素材を表現するクラスのWindows Direct2D用の引き渡し情報です。
/// </summary>
internal sealed class LineBrushFragment : ElementBrushFragmentDirect2D1
{
    /// <summary>
    /// 描画する線種情報を格納します。
    /// </summary>
    private readonly Lines2DMaterial.DrawnLine[] linesAttributes;

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    /// <param name="resourceId">
    /// 破棄可能なリソースキャッシュが唯一であることを保証する ID です。
    /// </param>
    /// <param name="linesAttributes">
    /// 描画する線種情報を格納した配列を指定します。
    /// </param>
    internal LineBrushFragment(uint resourceId, Lines2DMaterial.DrawnLine[] linesAttributes)
        : base(resourceId)
    {
        // The array reference is kept as given, so later changes to the caller's array affect
        // every later draw.
        this.linesAttributes = linesAttributes;
    }

    /// <summary>
    /// 破線の間隔として設定できる値の配列を生成します。
    /// </summary>
    /// <param name="dashes">
    /// 手動で設定した破線の配列を指定します。もし、この値が null ならば、
    /// null が返却されます。
    /// </param>
    /// <returns>
    /// 引数に指定した配列の要素を float にキャストした配列が返却されます。
    /// 要素数が奇数の場合は、2回繰り返して偶数にした配列が返却されます。
    /// また、引数が null または空ならば、null が返却されます。
    /// </returns>
    private static float[] ToFloatArrayDashes(double[] dashes)
    {
        IEnumerable<float> results;

        // Null and empty input both give null rather than an empty array.
        if (dashes == null)
        {
            return(null);
        }

        if (dashes.Length == 0)
        {
            return(null);
        }

        results = dashes.Select(dash => (float)dash);
        // An odd count is doubled by appending the sequence to itself, so the pattern has even
        // length: for example 3, 1, 2 becomes 3, 1, 2, 3, 1, 2.
        if (dashes.Length % 2 != 0)
        {
            results = results.Concat(results);
        }

        return(results.ToArray());
    }

    /// <summary>
    /// 指定した矩形と直線が少しでも重なるか判定します。
    /// </summary>
    /// <param name="line">直線を指定します。</param>
    /// <param name="rect">矩形を指定します。</param>
    /// <returns>
    /// 矩形の範囲内ならば true 、そうでなければ false が返却されます。
    /// </returns>
    private static bool Hit(Line2D line, Rect2D rect)
    {
        Rect2D lineRect;
        
        lineRect = line.Bounds;
        // When the line's bounding box lies wholly inside the rectangle, the line overlaps it and
        // no edge test is needed.
        if (!rect.Contains(lineRect))
        {
            // Otherwise part of the segment lies outside the rectangle, so it overlaps only if it
            // crosses one of the rectangle's edges.
            foreach (Line2D rectEdge in rect.Edges)
            {
                if(rectEdge.IntersectsWith(line))
                {
                    return(true);
                }
            }
            return(false);
        }

        return(true);
    }

    /// <summary>
    /// 一時レイヤが未作成であれば作成して図形でクリップし、線分を描画します。
    /// </summary>
    /// <param name="context">
    /// コンテキストを指定します。
    /// </param>
    /// <param name="brush">
    /// 線を引くのに使用するブラシを指定します。
    /// </param>
    /// <param name="strokeWidth">
    /// 線の太さを指定します。
    /// </param>
    /// <param name="streakStyle">
    /// 破線を使う場合は、破線を指定します。
    /// </param>
    /// <param name="lines">
    /// 描画する線を指定します。
    /// </param>
    /// <param name="layer">
    /// 一時レイヤにマスクに使う図形 geometry を指定します。
    /// </param>
    /// <param name="tempLayer">
    /// 作成済みの一時レイヤを指定します。null ならば作成したレイヤが設定されます。
    /// </param>
    private static void DrawToTemporaryLayer(
        ElementDrawFragmentContextDirect2D1 context,
        SolidColorBrush brush,
        float strokeWidth,
        StrokeStyle streakStyle,
        Line2D[] lines,
        Geometry layer,
        ref Layer tempLayer)
    {
        RenderTarget renderTarget;
        RectF layerRect;
        LayerParameters layerParameters;

        renderTarget = context.D2dRenderTarget;
        // The layer is created and pushed only on the first call of a drawing pass. Later calls
        // reuse it through the ref parameter, and DrawLinesInCore does the single PopLayer and
        // Dispose.
        if (tempLayer == null)
        {
            tempLayer = renderTarget.CreateLayer();

            // The content bounds span the whole float range, so clipping comes only from the
            // geometric mask, which uses aliased edges, the identity transform and full opacity.
            layerRect = new RectF(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
            layerParameters = new LayerParameters(
                layerRect,
                layer,
                AntiAliasMode.Aliased,
                Matrix3x2F.Identity,
                1.0f,
                null,
                LayerOptions.None);

            renderTarget.PushLayer(layerParameters, tempLayer);
        }

        foreach (Line2D line in lines)
        {
            Point2F startPoint;
            Point2F endPoint;

            startPoint = line.Start.ToDirect2D();
            endPoint = line.End.ToDirect2D();
            renderTarget.DrawLine(
                startPoint,
                endPoint,
                brush,
                strokeWidth,
                streakStyle);
        }
    }

    /// <summary>
    /// Draws one horizontal line into an offscreen bitmap that represents one period of the
    /// pattern. It then fills the geometry with that bitmap, tiled along repeatXAxis and
    /// repeatYAxis from offset. DrawOneLines uses this path when more than 100 lines would
    /// otherwise be stroked.
    /// </summary>
    private static void DrawOneLinesInCore(
        ElementDrawFragmentContextDirect2D1 context,
        SolidColorBrush brush,
        float strokeWidth,
        StrokeStyle streakStyle,
        Vector2 size,
        Vector2 offset,
        Vector2 repeatXAxis,
        Vector2 repeatYAxis,
        Geometry layer)
    {
        RenderTarget renderTarget;
        BitmapRenderTarget bitmapRenderTarget;
        D2DBitmap bitmap;
        BitmapBrush repeatBrush;
        RenderQualityDirect2D1 quality;
        Vector2 totalSize;
        SizeU bitmapSize;
        Matrix2D brushTransform;
        Matrix3x2F transform;
        BrushProperties brushProperties;
        Point2F startPoint;
        Point2F endPoint;

        renderTarget = context.D2dRenderTarget;
        bitmapRenderTarget = null;
        bitmap = null;
        repeatBrush = null;
        try
        {
            quality = context.Quality;
            // size is the pattern period; scaling it to device units and rounding up gives the
            // bitmap resolution. For example, 2.3 by 0.4 becomes 3 by 1 pixels.
            totalSize = size * ((ElementDrawFragmentContext2D)context).SectionToDeviceScaling;
            bitmapSize = new SizeU(
                (uint)Math.Ceiling(totalSize.X),
                (uint)Math.Ceiling(totalSize.Y));

            // Each side is clamped to the range 1 to 1024 pixels, so a period that rounds to 0
            // still gives a valid bitmap, and a period of 1500 pixels is capped at 1024.
            if (bitmapSize.Width < 1)
            {
                bitmapSize.Width = 1;
            }
            else if (bitmapSize.Width > 1024)
            {
                bitmapSize.Width = 1024;
            }

            if (bitmapSize.Height < 1)
            {
                bitmapSize.Height = 1;
            }
            else if (bitmapSize.Height > 1024)
            {
                bitmapSize.Height = 1024;
            }

            bitmapRenderTarget = renderTarget.CreateCompatibleRenderTarget(
                CompatibleRenderTargetOptions.None,
                bitmapSize);
            quality.ApplyTo(bitmapRenderTarget);

            // Converts the stroke width from pattern units to bitmap pixels using the vertical
            // ratio, across which the horizontal line is thick. For example, a period of 5 units
            // in 100 pixels turns a 0.5 width into 10 pixels.
            strokeWidth = (float)(strokeWidth * (float)bitmapSize.Height / size.Y);

            // The line runs the full bitmap width at mid-height, so the tile holds one line
            // centred in its cell, and wrapping in X joins neighbouring tiles into one continuous
            // line.
            startPoint = default(Point2F);
            endPoint = default(Point2F);
            endPoint.X = bitmapSize.Width;
            endPoint.Y = startPoint.Y = bitmapSize.Height / 2.0f;

            bitmapRenderTarget.BeginDraw();
            try
            {
                bitmapRenderTarget.Clear();
                bitmapRenderTarget.DrawLine(
                    startPoint,
                    endPoint,
                    brush,
                    strokeWidth,
                    streakStyle);
            }
            finally
            {
                // EndDraw sits in finally so that BeginDraw is matched even if drawing throws.
                bitmapRenderTarget.EndDraw();
            }

            bitmap = bitmapRenderTarget.Bitmap;
            // The scaling maps the bitmap's pixels onto the unit square, and FromOriginAxes maps
            // that square onto the parallelogram spanned by repeatXAxis and repeatYAxis. Moving
            // the origin back by half of repeatYAxis places the tile's mid-height line exactly on
            // offset.
            brushTransform =
                Matrix2D.Scaling(1.0 / bitmapSize.Width, 1.0 / bitmapSize.Height) *
                Matrix2D.FromOriginAxes(offset - (repeatYAxis / 2.0), repeatXAxis, repeatYAxis);
            transform = brushTransform.ToDirect2D();
            brushProperties = new BrushProperties(1.0f, transform);
            repeatBrush = renderTarget.CreateBitmapBrush(bitmap, brushProperties);
            // Wrap in both directions repeats the tile across the whole geometry, one cell per
            // period.
            repeatBrush.ExtendModeX = repeatBrush.ExtendModeY = ExtendMode.Wrap;

            repeatBrush.InterpolationMode = quality.BitmapInterpolationMode;

            // If DrawToTemporaryLayer has already pushed its layer for an earlier attribute, this
            // fill is also masked by that layer.
            renderTarget.FillGeometry(layer, repeatBrush);
        }
        finally
        {
            // Each resource is checked for null because an exception can occur before it is
            // created; they are released in reverse order of creation.
            if (repeatBrush != null)
            {
                repeatBrush.Dispose();
            }

            if (bitmap != null)
            {
                bitmap.Dispose();
            }

            if (bitmapRenderTarget != null)
            {
                bitmapRenderTarget.Dispose();
            }
        }
    }

    /// <summary>
    /// Draws one family of lines into layer. It adjusts the pen, places the origin, builds and
    /// culls the lines, then chooses either direct stroking or the tiled bitmap path, and passes
    /// tempLayer through to the direct path.
    /// </summary>
    private static void DrawOneLines(
        ElementDrawFragmentContextDirect2D1 context,
        Lines2DMaterial.DrawnLine lineAttribute,
        Vector2 location,
        Vector2? offset,
        Geometry layer,
        ref Layer tempLayer)
    {
        Vector2 origin;
        double thickness;
        double[] dashes;
        uint color;
        Vector2 basePoint;
        Vector2 lineOrigin;
        Vector2 distance;
        Vector2 gridOrigin;
        Vector2 repeatXAxis;
        Vector2 repeatYAxis;
        double angle;
        Matrix2D lineTransform0;
        Matrix2D lineTransform1;
        IEnumerable<Line2D> lines;
        Line2D[] hitLines;
        bool fastLine;
        Rect2D? viewportClip;
        Rect2D clipRect;
        DeviceRenderContext renderContext;
        DeviceRenderTargetContext renderTargetContext;
        SolidColorBrushValue brushValue;
        StrokeStyleValue streakStyleValue;
        SolidColorBrush brush;
        float strokeWidth;
        StrokeStyle streakStyle;
        float[] floatDashes;
        CyteNo.TrendX.VisualModel.Material.GetElementBounds2D getBounds;

        thickness = lineAttribute.Thickness;
        dashes = lineAttribute.DashStyle;
        color = lineAttribute.Color;

        // AdjustPen may rewrite thickness and dashes, and the zero-thickness test and later steps
        // use the adjusted values.
        context.AdjustPen(ref thickness, ref dashes);

        if (thickness == 0.0)
        {
            return;
        }

        // A color whose top 8 bits are zero is skipped before any resource is created.
        if ((color & 0xFF000000) == 0)
        {
            return;
        }

        origin = lineAttribute.Origin3;
        if (offset.HasValue)
        {
            origin += offset.Value;
        }

        angle = AngleType.Regulate(lineAttribute.Direction2);
        basePoint = location;
        lineOrigin = origin;
        // The same offset shifts both the line origin and basePoint, so the distance between them
        // does not depend on it.
        if (offset.HasValue)
        {
            basePoint += offset.Value;
        }

        // When the origin is 10000 or more units from the base point on either axis, it is
        // replaced by the remainder of the distance by the period Position. For example, a
        // distance of 25003 with period 5 gives basePoint plus 3, and -25003 gives basePoint minus
        // 3. For a nonzero angle this step is wrapped in rotations by -angle and angle.
        distance = lineOrigin - basePoint;
        if (Math.Abs(distance.X) >= 10000.0 || Math.Abs(distance.Y) >= 10000.0)
        {
            if (angle != 0.0)
            {
                lineTransform0 = Matrix2D.Rotation(-angle);
                basePoint.TransformPoint(lineTransform0);
                distance.TransformVector(lineTransform0);
            }

            origin.X = basePoint.X + (distance.X % lineAttribute.Position.X);
            origin.Y = basePoint.Y + (distance.Y % lineAttribute.Position.Y);

            if (angle != 0.0)
            {
                lineTransform1 = Matrix2D.Rotation(angle);
                origin.TransformPoint(lineTransform1);
            }
        }

        // getBounds reports the geometry's bounds, optionally under a matrix, as left, top, width
        // and height.
        getBounds = delegate(Matrix2D? matrix)
        {
            RectF bounds;

            if (matrix.HasValue)
            {
                bounds = layer.GetBounds(matrix.Value.ToDirect2D());
            }
            else
            {
                bounds = layer.GetBounds();
            }

            return new Rect2D(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
        };
        // Besides the lines, this returns gridOrigin and the two repeat axes, which only the
        // bitmap path uses.
        LineGridBuilder.BuildGridLines(
            origin,
            lineAttribute.Position,
            angle,
            getBounds,
            null,
            out gridOrigin,
            out lines,
            out repeatXAxis,
            out repeatYAxis);

        // The viewport clip is shifted by the same offset as the origin so that it is compared
        // with the lines in their own frame.
        viewportClip = context.GetViewportClipRect(thickness);
        if (viewportClip.HasValue && offset.HasValue)
        {
            clipRect = viewportClip.Value;
            clipRect.Origin = clipRect.Origin + offset.Value;
            viewportClip = clipRect;
        }

        if (viewportClip.HasValue)
        {
            // Where is lazy, so the Hit tests run only as Take below pulls lines.
            lines = lines.Where(line => Hit(line, viewportClip.Value));
        }

        // 軽量化
        hitLines = lines.Take(101).ToArray();
        // Taking at most 101 lines is enough to tell whether more than 100 remain without
        // evaluating the rest. If none remain, nothing is drawn and no layer is pushed.
        if (hitLines.Length == 0)
        {
            return;
        }

        // Exactly 100 lines are still stroked one by one; 101 switches to the tiled bitmap fill.
        fastLine = hitLines.Length <= 100;
        renderContext = context.RenderContext;
        renderTargetContext = context.RenderTargetContext;
        brushValue = null;
        streakStyleValue = null;

        try
        {
            brushValue = renderTargetContext.CreateSolidColorBrush(color);
            floatDashes = ToFloatArrayDashes(dashes);
            streakStyleValue = renderContext.CreateStrokeStyle(floatDashes);
            brush = brushValue != null ? brushValue.Value : null;
            strokeWidth = (float)thickness;
            streakStyle = streakStyleValue != null ? streakStyleValue.Value : null;
            if (fastLine)
            {
                DrawToTemporaryLayer(
                    context,
                    brush,
                    strokeWidth,
                    streakStyle,
                    hitLines,
                    layer,
                    ref tempLayer);
            }
            else
            {
                DrawOneLinesInCore(
                    context,
                    brush,
                    strokeWidth,
                    streakStyle,
                    lineAttribute.Position,
                    gridOrigin,
                    repeatXAxis,
                    repeatYAxis,
                    layer);
            }
        }
        finally
        {
            // The wrappers are disposed only after whichever drawing path ran has finished with
            // the raw brush and style.
            if (brushValue != null)
            {
                brushValue.Dispose();
            }

            if (streakStyleValue != null)
            {
                streakStyleValue.Dispose();
            }
        }
    }

    /// <summary>
    /// 全ての線種を指定された形状に描画する Direct2D1 専用の描画メソッドです。
    /// </summary>
    /// <param name="context">
    /// 描画に使うコンテキストを指定します。
    /// </param>
    /// <param name="location">
    /// 線種の配置の基準となる位置を指定します。
    /// </param>
    /// <param name="offset">
    /// 描画位置のオフセットを指定します。null ならばオフセットしません。
    /// </param>
    /// <param name="layer">
    /// 描画に使うジオメトリを指定します。
    /// </param>
    private void DrawLinesInCore(
        ElementDrawFragmentContextDirect2D1 context,
        Vector2 location,
        Vector2? offset,
        Geometry layer)
    {
        Layer tempLayer;
        RenderTarget renderTarget;

        // tempLayer starts as null for each pass and is passed through every DrawOneLines call, so
        // the first direct draw pushes it and later direct draws reuse it.
        tempLayer = null;
        renderTarget = context.D2dRenderTarget;

        try
        {
            foreach (Lines2DMaterial.DrawnLine lineAttribute in this.linesAttributes)
            {
                DrawOneLines(context, lineAttribute, location, offset, layer, ref tempLayer);
            }
        }
        finally
        {
            // The pop runs even when drawing throws, which keeps PushLayer and PopLayer balanced;
            // the layer is disposed only after it is popped.
            if (tempLayer != null)
            {
                renderTarget.PopLayer();
                tempLayer.Dispose();
            }
        }

        return;
    }

    /// <summary>
    /// 線種を描画するブラシを作成する Direct2D1 専用のメソッドです。
    /// </summary>
    /// <param name="context">
    /// 描画に使うコンテキストを指定します。
    /// </param>
    /// <param name="location">
    /// 線種の配置の基準となる位置を指定します。
    /// </param>
    /// <param name="offset">
    /// 描画位置のオフセットを指定します。null ならばオフセットしません。
    /// </param>
    /// <returns>
    /// 指定されたジオメトリに線種を描画するブラシが返却されます。
    /// </returns>
    public override ElementBrushDirect2D1 CreateBrush(
        ElementDrawFragmentContextDirect2D1 context,
        Vector2 location,
        Vector2? offset)
    {
        // The delegate captures context, location and offset. Nothing is drawn until it is invoked
        // with a geometry, which then becomes the mask and fill target for every family of lines.
        return new ElementBrushDirect2D1(this, delegate(Geometry geometry)
        {
            this.DrawLinesInCore(context, location, offset, geometry);
        });
    }
}
