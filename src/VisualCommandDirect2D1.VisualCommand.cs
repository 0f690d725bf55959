/*
 * Supplies Direct2D pieces for element drawing: a draw context that routes its render target, clip
 * and child fragments to the fragment it wraps, and a per-device cache of marker shapes. The cache
 * maps each marker type, by its integer value, to a LazyGeometry. That LazyGeometry builds its
 * path from the device's D2D factory on first request and keeps it until Dispose. Every shape is
 * centred on the origin at roughly unit size. Dispose releases every built shape, and any later
 * request builds it again.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

#region Direct2DElementTarget
internal sealed class Direct2DElementTarget : FragmentDrawContext
{
    /// <summary>
    /// Always declares the Direct3D-backed draw method to the base, whatever fragment is passed.
    /// </summary>
    public Direct2DElementTarget(RenderTarget2D renderTarget, ElementDrawFragment2 fragment)
        : base(renderTarget, ElementDrawMethod.UseDirect3D, fragment)
    {
    }
    public override Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget D2dRenderTarget
    {
        get
        {
            // The cast assumes the fragment's render context is a Direct2D1 RenderTargetHolder,
            // and any other context type makes this getter throw InvalidCastException.
            return ((CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder)base.Fragment.RenderContext).D2dRenderTarget;
        }
    }
    protected override void ApplyClip(Rect2D rect)
    {
        // Clipping is expressed by handing the rectangle to the fragment's SetTransform rather
        // than by a clip call on the render target.
        base.Fragment.SetTransform(rect);
    }
    public override void AddFragment(ElementDrawFragmentDirect2D1 fragment)
    {
        base.Fragment.AddFragment(fragment);
    }
}
#endregion
#region MarkerGeometryCache
internal sealed class MarkerGeometryCache : IDisposable
{
    #region Field
    readonly DeviceRenderContext _deviceRenderContext;
    readonly LazyGeometry[] _items;
    #endregion
    #region Constructor
    public MarkerGeometryCache(DeviceRenderContext deviceRenderContext)
    {
        this._deviceRenderContext = deviceRenderContext;
        // Slot order must match the numeric MarkerType values, because GetGeometry indexes this
        // array with the cast enum: 0 rectangle, 1 plus, 2 X, 3 star, 4 circle, 5 triangle, and 6
        // a second rectangle with its own separately built geometry.
        this._items = new LazyGeometry[]
        {
            new LazyGeometry(CreateRectangle),
            new LazyGeometry(CreatePlus),
            new LazyGeometry(CreateX),
            new LazyGeometry(CreateStar),
            new LazyGeometry(CreateCircle),
            new LazyGeometry(CreateTriangle),
            new LazyGeometry(CreateRectangle)
        };
    }
    #endregion
    #region Function
    /// <summary>
    /// 创建十字路径
    /// </summary>
    /// <returns>十字路径</returns>
    private Geometry CreatePlus()
    {
        // Two open strokes along the axes, each one unit long from -0.5 to 0.5. Hollow figures are
        // not filled, so only the stroke shows.
        Point2F A = new Point2F(-0.5f, 0);
        Point2F B = new Point2F(0.5f, 0);
        Point2F C = new Point2F(0, -0.5f);
        Point2F D = new Point2F(0, 0.5f);
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory factory = this._deviceRenderContext.D2dFactory;
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PathGeometry path = factory.CreatePathGeometry();
        using (Microsoft.WindowsAPICodePack.DirectX.Direct2D1.GeometrySink geometrySink = path.Open())
        {
            geometrySink.BeginFigure(A, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(B);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.BeginFigure(C, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(D);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.Close();
        }
        return path;
    }
    /// <summary>
    /// 创建叉形路径
    /// </summary>
    /// <returns>叉形路径</returns>
    private Geometry CreateX()
    {
        // Dividing by the square root of two puts each endpoint 0.5 from the origin, so both
        // diagonals are one unit long like the plus arms; for example, A is about (-0.354,
        // -0.354).
        float u = SingleRealType.Sqrt2;
        Point2F A = new Point2F(-0.5f / u, -0.5f / u);
        Point2F B = new Point2F(0.5f / u, 0.5f / u);
        Point2F C = new Point2F(0.5f / u, -0.5f / u);
        Point2F D = new Point2F(-0.5f / u, 0.5f / u);
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory factory = this._deviceRenderContext.D2dFactory;
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PathGeometry path = factory.CreatePathGeometry();
        using (Microsoft.WindowsAPICodePack.DirectX.Direct2D1.GeometrySink geometrySink = path.Open())
        {
            geometrySink.BeginFigure(A, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(B);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.BeginFigure(C, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(D);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.Close();
        }
        return path;
    }
    /// <summary>
    /// 创建星形路径
    /// </summary>
    /// <returns>星形路径</returns>
    private Geometry CreateStar()
    {
        // Three unit-length strokes through the origin at 30, 90 and 150 degrees give six spokes
        // 60 degrees apart. For example, A to B spans (√3/2, 0.5), whose length is sqrt(0.75 +
        // 0.25) = 1.
        float k = (float)Math.Sqrt(3.0d);
        Point2F A = new Point2F(-0.5f * k / 2, -0.25f);
        Point2F B = new Point2F(0.5f * k / 2, 0.25f);
        Point2F C = new Point2F(0, -0.5f);
        Point2F D = new Point2F(0, 0.5f);
        Point2F E = new Point2F(0.5f * k / 2, -0.25f);
        Point2F F = new Point2F(-0.5f * k / 2, 0.25f);
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory factory = this._deviceRenderContext.D2dFactory;
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PathGeometry path = factory.CreatePathGeometry();
        using (Microsoft.WindowsAPICodePack.DirectX.Direct2D1.GeometrySink geometrySink = path.Open())
        {
            geometrySink.BeginFigure(A, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(B);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.BeginFigure(C, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(D);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.BeginFigure(E, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLine(F);
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
            geometrySink.Close();
        }
        return path;
    }
    /// <summary>
    /// 创建三角形路径
    /// </summary>
    /// <returns>三角形路径</returns>
    private Geometry CreateTriangle()
    {
        float k = (float)Math.Sqrt(3.0d);
        // Equilateral triangle with its centroid at the origin: the apex is at y = 2/3 and the
        // base at y = -1/3, so the height is 1 and each side is 2/√3 ≈ 1.155 (B to C spans 2 ×
        // 1/√3).
        Point2F A = new Point2F(0, 0.6666667f);
        Point2F B = new Point2F(-1f / k, -0.33333334f);
        Point2F C = new Point2F(1f / k, -0.33333334f);
        Point2F[] pointArray = new Point2F[] { B, C };
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory factory = this._deviceRenderContext.D2dFactory;
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PathGeometry path = factory.CreatePathGeometry();
        using (Microsoft.WindowsAPICodePack.DirectX.Direct2D1.GeometrySink geometrySink = path.Open())
        {
            geometrySink.BeginFigure(A, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Hollow);
            geometrySink.AddLines(pointArray);
            // The closed end adds the edge from C back to apex A, so only B and C are passed to
            // AddLines.
            geometrySink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Closed);
            geometrySink.Close();
        }
        return path;
    }
    /// <summary>
    /// 创建圆形路径
    /// </summary>
    /// <returns>圆形路径</returns>
    private Geometry CreateCircle()
    {
        // A radius of 0.5 gives a diameter of one unit, matching the rectangle's 1 × 1 extent.
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse circle = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse(new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0, 0), .5f, .5f);
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory factory = this._deviceRenderContext.D2dFactory;
        return factory.CreateEllipseGeometry(circle);
    }
    /// <summary>
    /// 创建正方形路径
    /// </summary>
    /// <returns>正方形路径</returns>
    private Geometry CreateRectangle()
    {
        var rect = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RectF(-.5f, -.5f, .5f, .5f);
        Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory factory = this._deviceRenderContext.D2dFactory;
        return factory.CreateRectangleGeometry(rect);
    }
    public Geometry GetGeometry(MarkerType markerType)
    {
        // Values of 7 or more fall past the seven slots and yield null. The slot null check is a
        // second guard, since the constructor fills every slot.
        int index = (int)markerType;
        if (index < this._items.Length)
        {
            var item = this._items[index];
            if (item != null)
            {
                return item.Value;
            }
        }
        return null;
    }
    #endregion
    #region IDisposable Members
    public void Dispose()
    {
        // EnsureCreated disposes each built geometry and clears its flag, so this loop releases
        // every shape. A later GetGeometry builds the shape again from the still-held device
        // context's factory.
        var items = from item in this._items where item != null select item;
        foreach (var item in items)
        {
            item.EnsureCreated();
        }
        GC.SuppressFinalize(this);
    }
    #endregion
    #region Helper
    /// <summary>
    /// Double-checked lazy holder: readers test the volatile flag first and skip the lock once the
    /// geometry exists. Otherwise creation runs under a spin lock, so only one thread builds it.
    /// </summary>
    sealed class LazyGeometry
    {
        #region Field
        private readonly Func<Geometry> _createGeometry;
        private volatile Boolean _isInitialing;
        private Geometry _geometry;
        /// <summary>
        /// SpinLock is a mutable struct, so it sits in a non-readonly field and is always passed by
        /// ref; a copy would lock separately from the original.
        /// </summary>
        private System.Threading.SpinLock _spinLock = new System.Threading.SpinLock(false);
        #endregion
        #region Constructor
        public LazyGeometry(Func<Geometry> createGeometry)
        {
            this._createGeometry = createGeometry;
        }
        #endregion
        #region private method
        /// <summary>
        /// Runs under the lock and rechecks the flag, so a thread that waited while another built
        /// the geometry returns that instance instead of building a second one.
        /// </summary>
        private Geometry CreateGeometryWhenNot()
        {
            if (this._isInitialing == false)
            {
                this._geometry = this._createGeometry();
                // The flag is set only after the geometry is assigned. Because the flag is
                // volatile, a reader that sees true on the fast path also sees the stored
                // geometry.
                this._isInitialing = true;
            }
            return this._geometry;
        }
        private void ResetInitializer()
        {
            // Clearing the flag first sends new readers to the locked path, where they wait until
            // disposal finishes and then build a new geometry.
            this._isInitialing = false;
            if (this._geometry != null)
            {
                this._geometry.Dispose();
                this._geometry = null;
            }
        }
        #endregion
        #region public method
        public Geometry Value
        {
            get
            {
                if (_isInitialing)
                {
                    return _geometry;
                }
                return LockUtility.Lock(ref this._spinLock, new Func<Geometry>(CreateGeometryWhenNot));
            }
        }
        public void EnsureCreated()
        {
            LockUtility.Lock(ref this._spinLock, new Action(ResetInitializer));
        }
        #endregion
    }
    #endregion
}
#endregion
