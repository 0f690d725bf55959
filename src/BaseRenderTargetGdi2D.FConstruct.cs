/*
 * Holds lazily built drawing resources for a WPF 2D render target. ElementRendererHolder creates a
 * DirectElementRenderer on the first read of LazyRenderer. MarkerPathCache and TerminalPathCache
 * map the integer value of a MarkerType or TerminalType to a GDI+ GraphicsPath built by a static
 * creator on first request and then returned as the same instance. Each entry reads a volatile
 * flag without locking and builds its path under a SpinLock, checking the flag again inside.
 * Dispose invalidates every entry and disposes its path, and a later request builds the path
 * again.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

#region ElementRendererHolder Class

/// <summary>
/// 【非公開】構築スコープクラス
/// </summary>
internal sealed class ElementRendererHolder
{
    #region Fields

    /// <summary>
    /// Passed to DirectElementRenderer when LazyRenderer creates one, and fixed for the holder's
    /// lifetime.
    /// </summary>
    private readonly BaseRenderTargetWpf2D _renderTarget;
    /// <summary>
    /// Stays null until the setter or LazyRenderer assigns it, so the Renderer getter can return
    /// null.
    /// </summary>
    private DirectElementRenderer _renderer;

    #endregion

    #region Constructor

    /// <summary>
    /// 【非公開】構築スコープクラスの新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="renderTarget">スコープを共有するレンダーターゲット</param>
    public ElementRendererHolder(BaseRenderTargetWpf2D renderTarget)
    {
        this._renderTarget = renderTarget;
    }

    #endregion

    #region Properties

    public BaseRenderTargetWpf2D RenderTarget
    {
        get { return this._renderTarget; }
    }
    public DirectElementRenderer Renderer
    {
        get { return this._renderer; }
        set { this._renderer = value; }
    }
    /// <summary>
    /// Builds the renderer from RenderTarget on the first read and stores it through Renderer, so
    /// later reads of either property return that instance. If Renderer is set back to null, the
    /// next read builds a new one.
    /// </summary>
    public DirectElementRenderer LazyRenderer
    {
        get
        {
            if (null == this.Renderer)
                this.Renderer = new DirectElementRenderer(this.RenderTarget);
            return this.Renderer;
        }
    }

    #endregion
}

#endregion

#region MarkerPathCache Class

/// <summary>
/// 【非公開】マーカーのパスキャッシュ
/// </summary>
internal sealed class MarkerPathCache : IDisposable
{
    #region FixedFields

    /// <summary>
    /// Half-extent of the marker shapes. Cross, circle and square span -D to +D, which gives them
    /// size 1.
    /// </summary>
    private const float D = 0.5f;

    #endregion

    #region Fields

    private readonly LazyGraphicsPath[] _items;

    #endregion

    #region Constructor

    /// <summary>
    /// 【非公開】マーカーのパスキャッシュの新しいインスタンスを初期化します。
    /// </summary>
    public MarkerPathCache()
    {
        // The array index is the integer value of MarkerType, so this order decides which shape
        // each value gets. Indexes 0 and 6 both use CreateSquare, but each has its own entry and
        // therefore its own path object.
        this._items = new[]
                      {
                          new LazyGraphicsPath(CreateSquare),
                          new LazyGraphicsPath(CreateCross),
                          new LazyGraphicsPath(CreateDiagonalCross),
                          new LazyGraphicsPath(CreateAsterisk),
                          new LazyGraphicsPath(CreateCircle),
                          new LazyGraphicsPath(CreateTriangle),
                          new LazyGraphicsPath(CreateSquare),
                      };
    }

    #endregion

    #region ResourceCreators

    /// <summary>
    /// Two strokes through the origin. Without StartFigure, the second AddLine would join the first
    /// figure with an extra segment from (+D,0) to (0,-D).
    /// </summary>
    private static GraphicsPath CreateCross()
    {
        var p0 = new PointF(-D, 0.0f);
        var p1 = new PointF(+D, 0.0f);
        var p2 = new PointF(0.0f, -D);
        var p3 = new PointF(0.0f, +D);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);
        p.StartFigure();
        p.AddLine(p2, p3);

        return p;
    }

    /// <summary>
    /// Dividing by Sqrt2 (about 1.414) gives about 0.354 on each axis. Each endpoint is then at
    /// distance D from the origin, as in the upright cross.
    /// </summary>
    private static GraphicsPath CreateDiagonalCross()
    {
        var s = SingleRealType.Sqrt2;
        var p0 = new PointF(-D / s, -D / s);
        var p1 = new PointF(+D / s, +D / s);
        var p2 = new PointF(+D / s, -D / s);
        var p3 = new PointF(-D / s, +D / s);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);
        p.StartFigure();
        p.AddLine(p2, p3);

        return p;
    }

    /// <summary>
    /// Three strokes at 30°, 90° and 150°. The endpoint (0.5·√3/2, 0.5/2) ≈ (0.433, 0.25) lies at
    /// radius 0.5, the same as the other arms.
    /// </summary>
    private static GraphicsPath CreateAsterisk()
    {
        var s = (float)System.Math.Sqrt(3);
        var p0 = new PointF(-0.5f * s / 2.0f, -0.5f / 2.0f);
        var p1 = new PointF(+0.5f * s / 2.0f, +0.5f / 2.0f);
        var p2 = new PointF(0.0f, -0.5f);
        var p3 = new PointF(0.0f, +0.5f);
        var p4 = new PointF(+0.5f * s / 2.0f, -0.5f / 2.0f);
        var p5 = new PointF(-0.5f * s / 2.0f, +0.5f / 2.0f);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);
        p.StartFigure();
        p.AddLine(p2, p3);
        p.StartFigure();
        p.AddLine(p4, p5);

        return p;
    }

    /// <summary>
    /// Ellipse inscribed in the 1×1 box centred on the origin, which makes a circle of diameter 1.
    /// </summary>
    private static GraphicsPath CreateCircle()
    {
        var r = new RectangleF(-D, -D, 2 * D, 2 * D);

        var p = new GraphicsPath();
        p.AddEllipse(r);

        return p;
    }

    private static GraphicsPath CreateSquare()
    {
        var r = new RectangleF(-D, -D, 2 * D, 2 * D);

        var p = new GraphicsPath();
        p.AddRectangle(r);

        return p;
    }

    /// <summary>
    /// Equilateral triangle with its centroid at the origin. The y values 2/3, -1/3 and -1/3
    /// average to 0, the height is 1, and each side is 2/√3 ≈ 1.155, so it extends past the ±D box.
    /// </summary>
    private static GraphicsPath CreateTriangle()
    {
        var s = (float)System.Math.Sqrt(3);
        var ps = new[]
                 {
                     new PointF(0.0f, 2.0f / 3.0f),
                     new PointF(-1.0f / s, -1.0f * 1.0f / 3.0f),
                     new PointF(+1.0f / s, -1.0f * 1.0f / 3.0f),
                 };

        var p = new GraphicsPath();
        p.AddPolygon(ps);

        return p;
    }

    #endregion

    #region Methods

    /// <summary>
    /// A value of 7 or more, or a null entry, returns null. A negative value passes the check, and
    /// the array access then throws IndexOutOfRangeException. The returned path is the cached
    /// instance, which Dispose later disposes.
    /// </summary>
    public GraphicsPath GetMarkerPath(MarkerType type)
    {
        var t = (int)type;
        if (t >= this._items.Length || null == this._items[t])
            return null;
        else
            return this._items[t].Path;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Skips null slots, so only created-capable entries are invalidated.
        var items = from item in this._items where item != null select item;
        foreach (var item in items)
            item.Invalidate();

        GC.SuppressFinalize(this);
    }

    #endregion

    #region PartialClass > LazyGraphicsPath Class

    /// <summary>
    /// 【非公開】リソースクラス
    /// </summary>
    private sealed class LazyGraphicsPath
    {
        #region Fields

        /// <summary>
        /// Called at most once per creation cycle, under the lock.
        /// </summary>
        private readonly Func<GraphicsPath> _creator;
        /// <summary>
        /// Volatile, so Path can test it without the lock. It is written only after _value has been
        /// assigned.
        /// </summary>
        private volatile bool _isCreated;
        private GraphicsPath _value;
        /// <summary>
        /// SpinLock is a struct, so the field is not readonly and is passed by ref. Otherwise a
        /// copy would be locked. The false argument turns off owner tracking.
        /// </summary>
        private SpinLock _lock = new SpinLock(false);

        #endregion

        #region Constructor

        /// <summary>
        /// 【非公開】リソースクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="creator">リソースが未作成だった場合に作成に使用するデリゲート</param>
        public LazyGraphicsPath(Func<GraphicsPath> creator)
        {
            this._creator = creator;
        }

        #endregion

        #region Methods

        /// <summary>
        /// リソースが未作成だった場合は作成します。
        /// </summary>
        private GraphicsPath Create()
        {
            // Checked again under the lock. A second thread that missed the fast path finds the
            // flag already set and reuses the path instead of building another.
            if (!this._isCreated)
            {
                this._value = this._creator();
                // Set after _value, so a lock-free reader that sees true also sees the path. If
                // the creator returns null, the entry keeps returning null until it is
                // invalidated.
                this._isCreated = true;
            }
            return this._value;
        }

        /// <summary>
        /// リソースを破棄します。
        /// </summary>
        private void Free()
        {
            // Cleared before disposal, so later reads take the locked path and rebuild the path
            // rather than return the disposed one.
            this._isCreated = false;
            if (null != this._value)
            {
                this._value.Dispose();
                this._value = null;
            }
        }

        #endregion

        #region Accessors

        /// <summary>
        /// 現在のリソースを取得します。
        /// </summary>
        /// <value>現在のリソースの値</value>
        public GraphicsPath Path
        {
            get
            {
                // Fast path without the lock once the path exists.
                if (this._isCreated)
                    return this._value;
                else
                    return LockUtility.Lock<GraphicsPath>(ref this._lock, this.Create);
            }
        }

        /// <summary>
        /// リソースが作成済みの場合は破棄します。
        /// </summary>
        public void Invalidate()
        {
            // Takes the same lock as creation, so freeing and building never overlap.
            LockUtility.Lock(ref this._lock, this.Free);
        }

        #endregion
    }

    #endregion
}

#endregion

#region TerminalPathCache Class

/// <summary>
/// 【非公開】端点記号のパスキャッシュ
/// </summary>
internal sealed class TerminalPathCache : IDisposable
{
    #region FixedFields

    /// <summary>
    /// Length of the terminal shapes from the tip at the origin back to x = -W/2 = -3. Their
    /// half-height is 0.5, and the circle and square ignore W.
    /// </summary>
    private const float W = 6.0f;

    #endregion

    #region Fields

    private readonly TerminalPathEntry[] _items;

    #endregion

    #region Constructor

    /// <summary>
    /// 【非公開】端点記号のパスキャッシュの新しいインスタンスを初期化します。
    /// </summary>
    public TerminalPathCache()
    {
        // Index equals the integer value of TerminalType, giving 21 slots. Slot 0 is null, so that
        // value yields no path and no caps. Slots 9–11 set the start-cap flag and slots 12–16 set
        // the end-cap flag. Shared creators still build separate paths per slot.
        this._items = new[]
                      {
                          null,
                          new TerminalPathEntry(CreateSlantPlus, false, false),
                          new TerminalPathEntry(CreateSlantMinus, false, false),
                          new TerminalPathEntry(CreateOpenArrow, false, false),
                          new TerminalPathEntry(CreateHalfArrowPlus, false, false),
                          new TerminalPathEntry(CreateHalfArrowMinus, false, false),
                          new TerminalPathEntry(CreateArrow, false, false),
                          new TerminalPathEntry(CreateCircle, false, false),
                          new TerminalPathEntry(CreateSquare, false, false),
                          new TerminalPathEntry(CreateArrow, true, false),
                          new TerminalPathEntry(CreateCircle, true, false),
                          new TerminalPathEntry(CreateSquare, true, false),
                          new TerminalPathEntry(CreateHalfArrowPlus, false, true),
                          new TerminalPathEntry(CreateHalfArrowMinus, false, true),
                          new TerminalPathEntry(CreateArrow, false, true),
                          new TerminalPathEntry(CreateCircle, false, true),
                          new TerminalPathEntry(CreateSquare, false, true),
                          new TerminalPathEntry(CreateParallelPlus, false, false),
                          new TerminalPathEntry(CreateParallelMinus, false, false),
                          new TerminalPathEntry(CreateSlash, false, false),
                          new TerminalPathEntry(CreateWave, false, false),
                      };
    }

    #endregion

    #region ResourceCreators

    /// <summary>
    /// A single segment from the tip at the origin to (-3, +0.5). SlantMinus mirrors it to y =
    /// -0.5.
    /// </summary>
    private static GraphicsPath CreateSlantPlus()
    {
        var p0 = new PointF(0.0f, 0.0f);
        var p1 = new PointF(-W / 2.0f, +0.5f);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);

        return p;
    }

    private static GraphicsPath CreateSlantMinus()
    {
        var p0 = new PointF(0.0f, 0.0f);
        var p1 = new PointF(-W / 2.0f, -0.5f);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);

        return p;
    }

    /// <summary>
    /// AddLines makes an open two-segment polyline, (-3,-0.5) to (0,0) to (-3,+0.5). Unlike the
    /// AddPolygon shapes below, it is not closed.
    /// </summary>
    private static GraphicsPath CreateOpenArrow()
    {
        var ps = new[]
                 {
                     new PointF(-W / 2.0f, -0.5f),
                     new PointF(+0.0f, 0.0f),
                     new PointF(-W / 2.0f, +0.5f),
                 };

        var p = new GraphicsPath();
        p.AddLines(ps);

        return p;
    }

    /// <summary>
    /// Closed triangle covering only the +y half of the arrow: tip (0,0), back corner (-3,+0.5),
    /// axis point (-3,0).
    /// </summary>
    private static GraphicsPath CreateHalfArrowPlus()
    {
        var ps = new[]
                 {
                     new PointF(+0.0f, 0.0f),
                     new PointF(-W / 2.0f, +0.5f),
                     new PointF(-W / 2.0f, +0.0f),
                 };

        var p = new GraphicsPath();
        p.AddPolygon(ps);

        return p;
    }

    private static GraphicsPath CreateHalfArrowMinus()
    {
        var ps = new[]
                 {
                     new PointF(+0.0f, 0.0f),
                     new PointF(-W / 2.0f, -0.5f),
                     new PointF(-W / 2.0f, +0.0f),
                 };

        var p = new GraphicsPath();
        p.AddPolygon(ps);

        return p;
    }

    /// <summary>
    /// Closed triangle 3 long and 1 wide with its tip at the origin.
    /// </summary>
    private static GraphicsPath CreateArrow()
    {
        var ps = new[]
                 {
                     new PointF(+0.0f, 0.0f),
                     new PointF(-W / 2.0f, +0.5f),
                     new PointF(-W / 2.0f, -0.5f),
                 };

        var p = new GraphicsPath();
        p.AddPolygon(ps);

        return p;
    }

    /// <summary>
    /// Unit-diameter circle centred on the tip, independent of W.
    /// </summary>
    private static GraphicsPath CreateCircle()
    {
        var r = new RectangleF(-0.5f, -0.5f, 1.0f, 1.0f);

        var p = new GraphicsPath();
        p.AddEllipse(r);

        return p;
    }

    private static GraphicsPath CreateSquare()
    {
        var r = new RectangleF(-0.5f, -0.5f, 1.0f, 1.0f);

        var p = new GraphicsPath();
        p.AddRectangle(r);

        return p;
    }

    /// <summary>
    /// A line parallel to the axis, offset to y = +0.5 and running from x = 0 to x = -3.
    /// </summary>
    private static GraphicsPath CreateParallelPlus()
    {
        var p0 = new PointF(+0.0f, +0.5f);
        var p1 = new PointF(-W / 2.0f, +0.5f);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);

        return p;
    }

    private static GraphicsPath CreateParallelMinus()
    {
        var p0 = new PointF(+0.0f, -0.5f);
        var p1 = new PointF(-W / 2.0f, -0.5f);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);

        return p;
    }

    /// <summary>
    /// s ≈ 0.707. The first arc is on a circle centred at (-0.707,0) and runs from 270°
    /// (-0.707,-0.707) to 360° (0,0). The second is centred at (0.707,0) and runs from 180° (0,0)
    /// back to 90° (0.707,0.707). The result is an S-curve through the origin.
    /// </summary>
    private static GraphicsPath CreateWave()
    {
        var s = +0.5f * SingleRealType.Sqrt2;
        var r0 = new RectangleF(-s * 2.0f, -s, s * 2.0f, s * 2.0f);

        var r1 = new RectangleF(+0.0f, -s, s * 2.0f, s * 2.0f);

        var p = new GraphicsPath();
        p.AddArc(r0, 270.0f, +90.0f);
        p.AddArc(r1, 180.0f, -90.0f);

        return p;
    }

    /// <summary>
    /// Same endpoints as the wave, (-0.707,-0.707) to (0.707,0.707), so the line is 2 long.
    /// </summary>
    private static GraphicsPath CreateSlash()
    {
        var s = +0.5f * SingleRealType.Sqrt2;
        var p0 = new PointF(-s, -s);
        var p1 = new PointF(+s, +s);

        var p = new GraphicsPath();
        p.AddLine(p0, p1);

        return p;
    }

    #endregion

    #region Methods

    public GraphicsPath GetTerminalPath(TerminalType type, out bool hasStartCap, out bool hasEndCap)
    {
        // Both out values are assigned before any return, so a null result always reports no caps.
        hasStartCap = hasEndCap = false;

        var t = (int)type;
        // Same bounds rule as GetMarkerPath. Values of 21 or more, and slot 0, return null.
        if (t >= this._items.Length || null == this._items[t])
            return null;
        else
        {
            var item = this._items[t];

            // The cap flags come from the entry and are fixed at construction. Reading them does
            // not create the path; only the Path read below does.
            hasStartCap = item.HasStartCap;
            hasEndCap = item.HasEndCap;
            return item.Path;
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Slot 0 is null, so the filter is needed before Invalidate is called.
        var items = from item in this._items where null != item select item;
        foreach (var item in items)
            item.Invalidate();

        GC.SuppressFinalize(this);
    }

    #endregion

    #region PartialClass > TerminalPathEntry Class

    /// <summary>
    /// 【非公開】リソースクラス
    /// </summary>
    private sealed class TerminalPathEntry
    {
        #region Fields

        private readonly Func<GraphicsPath> _creator;
        /// <summary>
        /// Set only by the constructor and returned as-is by GetTerminalPath.
        /// </summary>
        public readonly bool HasStartCap;
        public readonly bool HasEndCap;
        /// <summary>
        /// Volatile for the lock-free check in Path. It is written after _value in Create.
        /// </summary>
        private volatile bool _isCreated;
        private GraphicsPath _value;
        /// <summary>
        /// Mutable struct field passed by ref to LockUtility.Lock, so the lock is taken on this
        /// field and not on a copy.
        /// </summary>
        private SpinLock _lock = new SpinLock(false);

        #endregion

        #region Constructor

        /// <summary>
        /// 【非公開】リソースクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="creator">リソースが未作成だった場合に作成に使用するデリゲート</param>
        /// <param name="hasStartCap">始端のキャップを持つかどうか</param>
        /// <param name="hasEndCap">終端のキャップを持つかどうか</param>
        public TerminalPathEntry(Func<GraphicsPath> creator, bool hasStartCap, bool hasEndCap)
        {
            this._creator = creator;
            this.HasStartCap = hasStartCap;
            this.HasEndCap = hasEndCap;
        }

        #endregion

        #region Methods

        /// <summary>
        /// リソースが未作成だった場合は作成します。
        /// </summary>
        private GraphicsPath Create()
        {
            // Checked again under the lock, so concurrent first reads share one path.
            if (!this._isCreated)
            {
                this._value = this._creator();
                this._isCreated = true;
            }
            return this._value;
        }

        /// <summary>
        /// リソースを破棄します。
        /// </summary>
        private void Free()
        {
            // Cleared first, so later readers go through the lock and build the path again.
            this._isCreated = false;
            if (null != this._value)
            {
                this._value.Dispose();
                this._value = null;
            }
        }

        #endregion

        #region Accessors

        /// <summary>
        /// 現在のリソースを取得します。
        /// </summary>
        /// <value>現在のリソースの値</value>
        public GraphicsPath Path
        {
            get
            {
                // Returns without locking once created.
                if (this._isCreated)
                    return this._value;
                else
                    return LockUtility.Lock<GraphicsPath>(ref this._lock, this.Create);
            }
        }

        /// <summary>
        /// リソースが作成済みの場合は破棄します。
        /// </summary>
        public void Invalidate()
        {
            // Uses the creation lock, so Free cannot run during Create.
            LockUtility.Lock(ref this._lock, this.Free);
        }

        #endregion
    }

    #endregion
}

#endregion
