/*
 * Builds and caches Direct2D geometries for small manipulator markers, looked up by the numeric
 * value of a TerminalType. The constructor fills a table of LazyGeometry entries, each pairing a
 * factory method with two flags. No geometry exists until GetGeometry first reads an entry's
 * Geometry property, which runs the factory under a spin lock and keeps the result. Dispose resets
 * every entry, disposing any created geometries; a later lookup builds them again through the same
 * factories.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Point2D = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F;

/// <summary>
/// マニピュレーション用のジオメトリプールクラス。
/// </summary>
internal sealed class GeometryCache : IDisposable
{
    /// <summary>
    /// Shapes reach left to x = -ArrowheadSize / 2 = -3, while their height stays one unit, from y
    /// = -0.5 to 0.5.
    /// </summary>
    private const Single ArrowheadSize = 6.0f;


    /// <summary>
    /// Supplies D2dFactory to every factory method. Factories run lazily, so this context must
    /// still be usable when a geometry is first requested, not just at construction.
    /// </summary>
    private readonly DeviceRenderContext context;
    /// <summary>
    /// Indexed by (int)TerminalType, so the array order must follow the enum's numeric values.
    /// </summary>
    private readonly LazyGeometry[] geometries;


    /// <summary>
    /// <see cref="GeometryCache"/> クラスの新しいインスタンスを生成する。
    /// </summary>
    /// <param name="context">ジオメトリオブジェクトの生成に関わるデバイスレンダコンテキスト。</param>
    public GeometryCache(DeviceRenderContext context)
    {
        this.context = context;

        // Slot 0 is null, so value 0 yields no geometry. Indices 1–8 are plain, 9–11 inverted,
        // 12–16 alternate, and 17–20 plain again. A factory listed twice builds a separate
        // instance for each entry.
        this.geometries = new[]
                           {
                               null,
                               new LazyGeometry(this.CreateOptimalLeftLine,     isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateOptimalWideLeftLine, isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateWideUpperLine,       isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateWideLowerLine,       isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateLeftLine,            isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateUpperLine,           isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateCircle,              isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateSquare,              isInverted:false, isAlternate:false),

                               new LazyGeometry(this.CreateUpperLine,           isInverted:true, isAlternate:false),
                               new LazyGeometry(this.CreateCircle,              isInverted:true, isAlternate:false),
                               new LazyGeometry(this.CreateSquare,              isInverted:true, isAlternate:false),

                               new LazyGeometry(this.CreateWideLowerLine,       isInverted:false, isAlternate:true),
                               new LazyGeometry(this.CreateLeftLine,            isInverted:false, isAlternate:true),
                               new LazyGeometry(this.CreateUpperLine,           isInverted:false, isAlternate:true),
                               new LazyGeometry(this.CreateCircle,              isInverted:false, isAlternate:true),
                               new LazyGeometry(this.CreateSquare,              isInverted:false, isAlternate:true),

                               new LazyGeometry(this.CreateHalfSquare,          isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateHalfCircle,          isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreateRightLine,           isInverted:false, isAlternate:false),
                               new LazyGeometry(this.CreatePseudoRectangle,     isInverted:false, isAlternate:false)
                           };
    }


    /// <summary>
    /// A single hollow, open segment, for stroking rather than filling.
    /// </summary>
    private Geometry CreateLine(Point2D one, Point2D two)
    {
        var factory = this.context.D2dFactory;

        PathGeometry geometry = factory.CreatePathGeometry();
        using (GeometrySink sink = geometry.Open())
        {
            sink.BeginFigure(one, FigureBegin.Hollow);
            sink.AddLine(two);
            sink.EndFigure(FigureEnd.Open);
            sink.Close();
        }

        return geometry;
    }
    /// <summary>
    /// An open two-segment polyline; CreateWideUpperLine uses it for the chevron (-3,-0.5) → (0,0)
    /// → (-3,0.5).
    /// </summary>
    private Geometry CreateLine(Point2D one, Point2D two, Point2D three)
    {
        var points      = new[] { two, three };
        var factory     = this.context.D2dFactory;

        PathGeometry geometry = factory.CreatePathGeometry();
        using (GeometrySink sink = geometry.Open())
        {
            sink.BeginFigure(one, FigureBegin.Hollow);
            sink.AddLines(points);
            sink.EndFigure(FigureEnd.Open);
            sink.Close();
        }

        return geometry;
    }
    /// <summary>
    /// FigureEnd.Closed adds the edge back to the first point, so three points give a filled
    /// triangle.
    /// </summary>
    private Geometry CreateConvexLine(Point2D one, Point2D two, Point2D three)
    {
        var points  = new[] { two, three };
        var factory = this.context.D2dFactory;

        PathGeometry geometry = factory.CreatePathGeometry();
        using (GeometrySink sink = geometry.Open())
        {
            sink.BeginFigure(one, FigureBegin.Filled);
            sink.AddLines(points);
            sink.EndFigure(FigureEnd.Closed);
            sink.Close();
        }

        return geometry;
    }

    /// <summary>
    /// A segment from the origin down-left to (-3, 0.5).
    /// </summary>
    private Geometry CreateOptimalLeftLine()
    {
        var p0 = new Point2D(0f, 0.0f);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0.5f);
        return this.CreateLine(p0, p1);
    }
    /// <summary>
    /// The same segment mirrored to (-3, -0.5).
    /// </summary>
    private Geometry CreateOptimalWideLeftLine()
    {
        var p0 = new Point2D(0, 0);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, -0.5f);
        return this.CreateLine(p0, p1);
    }
    private Geometry CreateWideUpperLine()
    {
        var p0 = new Point2D(-GeometryCache.ArrowheadSize / 2, -0.5f);
        var p1 = new Point2D(0, 0);
        var p2 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0.5f);
        return this.CreateLine(p0, p1, p2);
    }
    /// <summary>
    /// Triangle (0,0), (-3,0.5), (-3,0): the lower half of an arrowhead whose tip is at the origin.
    /// </summary>
    private Geometry CreateWideLowerLine()
    {
        var p0 = new Point2D(0, 0);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0.5f);
        var p2 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0);
        return this.CreateConvexLine(p0, p1, p2);
    }
    /// <summary>
    /// The upper half, mirrored through y = -0.5.
    /// </summary>
    private Geometry CreateLeftLine()
    {
        var p0 = new Point2D(0, 0);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, -0.5f);
        var p2 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0);
        return this.CreateConvexLine(p0, p1, p2);
    }
    /// <summary>
    /// A full filled arrowhead: tip at the origin, base from (-3,0.5) to (-3,-0.5), width 3 and
    /// height 1.
    /// </summary>
    private Geometry CreateUpperLine()
    {
        var p0 = new Point2D(0, 0);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0.5f);
        var p2 = new Point2D(-GeometryCache.ArrowheadSize / 2, -0.5f);
        return this.CreateConvexLine(p0, p1, p2);
    }
    /// <summary>
    /// Approximates a radius-0.5 circle with the pseudo-polygon from GetPseudoPolygon(32), drawn as
    /// one closed, filled figure.
    /// </summary>
    private Geometry CreateCircle()
    {
        var circle  = new Circle2D(0, 0, 0.5);
        var polygon = circle.GetPseudoPolygon(32);

        // The first point starts the figure and the rest are added as lines, so the polygon must
        // contain at least one point.
        var one     = polygon.Points[0].ToDirect2D();
        var others  = polygon.Points.Skip(1).Select(point => point.ToDirect2D());
        var factory = this.context.D2dFactory;

        PathGeometry geometry = factory.CreatePathGeometry();
        using (GeometrySink sink = geometry.Open())
        {
            sink.BeginFigure(one, FigureBegin.Filled);
            sink.AddLines(others);
            sink.EndFigure(FigureEnd.Closed);
            sink.Close();
        }

        return geometry;
    }
    /// <summary>
    /// RectF takes left, top, right and bottom, giving a 1×1 square centred on the origin.
    /// </summary>
    private Geometry CreateSquare()
    {
        var rect    = new RectF(-0.5f, -0.5f, 0.5f, 0.5f);
        var factory = this.context.D2dFactory;

        return factory.CreateRectangleGeometry(rect);
    }
    /// <summary>
    /// A horizontal segment along y = 0.5 from x = 0 to x = -3; CreateHalfCircle draws the same
    /// along y = -0.5.
    /// </summary>
    private Geometry CreateHalfSquare()
    {
        var p0 = new Point2D(0, 0.5f);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, 0.5f);
        return this.CreateLine(p0, p1);
    }
    private Geometry CreateHalfCircle()
    {
        var p0 = new Point2D(0, -0.5f);
        var p1 = new Point2D(-GeometryCache.ArrowheadSize / 2, -0.5f);
        return this.CreateLine(p0, p1);
    }
    private Geometry CreateRightLine()
    {
        // b = 0.5·√2 ≈ 0.707, so the diagonal runs from (-0.707,-0.707) to (0.707,0.707).
        var b  = 0.5f * SingleRealType.Sqrt2;
        var p0 = new Point2D(-b, -b);
        var p1 = new Point2D(b, b);

        return this.CreateLine(p0, p1);
    }
    /// <summary>
    /// An open, hollow S-shaped curve from (-b,-b) through the origin to (b,b). It uses two small
    /// arcs of radius b with opposite sweep directions. Each chord is 1 long and shorter than the
    /// 2b diameter, so both arcs can be drawn.
    /// </summary>
    private Geometry CreatePseudoRectangle()
    {
        var leftStart    = new Point2D(-(0.5f * SingleRealType.Sqrt2), -(0.5f * SingleRealType.Sqrt2));
        var leftCenter   = new Point2D(0, 0);
        var leftEnd      = new Point2D((0.5f * SingleRealType.Sqrt2), (0.5f * SingleRealType.Sqrt2));
        var arcSize      = new SizeF((0.5f * SingleRealType.Sqrt2), (0.5f * SingleRealType.Sqrt2));
        float startAngle = 90f + 180f;
        float endAngle   = 180f;
        const SweepDirection ccw = SweepDirection.CounterClockwise;
        const SweepDirection cw  = SweepDirection.Clockwise;
        const ArcSize sweep      = ArcSize.Small;
        var arc1 = new ArcSegment(leftCenter, arcSize, startAngle, cw, sweep);
        var arc2 = new ArcSegment(leftEnd, arcSize, endAngle, ccw, sweep);

        var factory = this.context.D2dFactory;
        PathGeometry path = factory.CreatePathGeometry();
        using (GeometrySink sink = path.Open())
        {
            const FigureBegin hollow = FigureBegin.Hollow;
            const FigureEnd open     = FigureEnd.Open;
            sink.BeginFigure(leftStart, hollow);
            sink.AddArc(arc1);
            sink.AddArc(arc2);
            sink.EndFigure(open);
            sink.Close();
        }
        return path;
    }







    /// <summary>
    /// 指定された方向に対応するジオメトリを取得する。
    /// </summary>
    /// <param name="direction">対応ジオメトリの取得元となる方向。</param>
    /// <param name="isConvex">凸型を対象に含める場合は true。そうでない場合は false。</param>
    /// <param name="isManipulatorShaped">矢尻を対象に含める場合は true。そうでない場合は false。</param>
    /// <returns>指定された方向に対応するジオメトリ。</returns>
    [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
    [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
    public Geometry GetGeometry(TerminalType direction, out Boolean isConvex, out Boolean isManipulatorShaped)
    {
        // Both outs are set first so the early returns leave them false.
        isConvex = isManipulatorShaped = false;

        int            query    = (int)direction;
        const Geometry noGeo    = null;

        // Values past the last table entry return null instead of indexing out of range.
        if (this.geometries.Length <= query)
            return noGeo;

        LazyGeometry accessor = this.geometries[query];

        if (accessor == null)
            return noGeo;

        // The flags come from the entry itself, so they are available before its geometry is
        // built.
        isConvex            = accessor.IsInverted;
        isManipulatorShaped = accessor.IsAlternate;

        // On the first access for this entry, this call creates the geometry.
        return accessor.Geometry;
    }

    /// <summary>
    /// インスタンスによって使用されている全てのリソースを解放する。
    /// </summary>
    public void Dispose()
    {
        // Null slots such as index 0 are skipped. The entries themselves remain, so the cache can
        // still be used after this call.
        LazyGeometry[] geometries = this.geometries;
        var items = geometries.Where(item => item != null);

        foreach (LazyGeometry item in items)
        {
            item.Reset();
        }

        GC.SuppressFinalize(this);
    }








    /// <summary>
    /// Holds one lazily created geometry with double-checked initialisation: a lock-free fast path
    /// plus a locked slow path.
    /// </summary>
    private sealed class LazyGeometry
    {
        private readonly Func<Geometry> factory;
        public  readonly Boolean IsInverted;
        public  readonly Boolean IsAlternate;
        /// <summary>
        /// Read without the lock on the fast path. It is set only after geometry is assigned, so a
        /// reader that sees true also sees the stored geometry.
        /// </summary>
        private          volatile Boolean isFactored;
        private          Geometry geometry;
        /// <summary>
        /// SpinLock is a mutable struct, so the field is not readonly and is always passed by ref;
        /// a copy would not share the lock state. The false argument turns off owner-thread
        /// tracking.
        /// </summary>
        private          SpinLock syncRoot = new SpinLock(false);


        public LazyGeometry(Func<Geometry> factory, Boolean isInverted, Boolean isAlternate)
        {
            this.factory     = factory;
            this.IsInverted  = isInverted;
            this.IsAlternate = isAlternate;
        }


        /// <summary>
        /// Runs under the lock and checks the flag again, so two threads that both missed the fast
        /// path call the factory only once. If the factory throws, the flag stays false and the
        /// next access retries.
        /// </summary>
        private Geometry InitializeGeometry()
        {
            if (!this.isFactored)
            {
                this.geometry = this.factory();
                this.isFactored = true;
            }

            return this.geometry;
        }
        /// <summary>
        /// The finally block clears the flag even if Dispose throws, so the next access calls the
        /// factory again.
        /// </summary>
        private void ReleaseGeometry()
        {
            try
            {
                if (this.geometry != null)
                {
                    this.geometry.Dispose();
                    this.geometry = null;
                }
            }
            finally
            {
                this.isFactored = false;
            }
        }


        public Geometry Geometry
        {
            get
            {
                // Fast path with no locking once the geometry exists.
                if (this.isFactored)
                    return this.geometry;

                // Slow path through LockUtility.Lock on syncRoot.
                return LockUtility.Lock(ref this.syncRoot, () => this.InitializeGeometry());
            }
        }


        /// <summary>
        /// Uses the same lock as initialisation, so a reset cannot interleave with a factory call
        /// on another thread.
        /// </summary>
        public void Reset()
        {
            LockUtility.Lock(ref this.syncRoot, this.ReleaseGeometry);
        }
    }
}
