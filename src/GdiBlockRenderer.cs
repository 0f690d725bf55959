/*
 * Draws element blocks into an off-screen GDI bitmap on a dedicated worker thread and publishes
 * the result to a WPF DrawingGroup through the application dispatcher. UI-thread calls such as
 * RequestDraw and AddFragment record dirty areas and fragments, then schedule dispatcher
 * operations. DrawBlocks runs the elements drawer in slices and hands the finished dirty region to
 * the worker. The worker's RenderPendingFragments scrolls, clears and paints fragments under
 * _gdiSyncObject, then schedules UpdateBackground so the UI shows the bitmap. State the threads
 * share is guarded by lock(this), and GDI objects by _gdiSyncObject; where both are taken,
 * lock(this) is always taken first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

/// <summary>
/// 要素ブロックを GDI のビットマップへバックグラウンドで描画します。
/// </summary>
internal sealed partial class GdiBlockRenderer : RenderTargetHolder, IDisposable
{
    #region Constants

    /// <summary>
    /// Slice length assigned to the elements drawer's InstallmentTime, so DrawBlocks returns
    /// Interrupt and is rescheduled instead of blocking the dispatcher for a whole draw.
    /// </summary>
    private const int INSTALLMENT_TIME = 100;

    #endregion

    //-----------------------------------------------------------------------------------------------

    #region Fields

    private readonly SafeDCHandle _sdcHandle;
    /// <summary>
    /// Graphics built on the device context above; its only use here is as the reference surface
    /// the region trackers pass to Region.IsEmpty.
    /// </summary>
    private readonly Graphics _graphics;

    /// <summary>
    /// Cached deferred context returned by GetBlockContext; ResetState nulls it so the next call
    /// creates a fresh one.
    /// </summary>
    private ElementDrawContextGdi2D _elementDrawContext;
    private ElementDrawContextGdi2D _viewElementDrawContext;

    /// <summary>
    /// Collects the areas requested through RequestDraw; CompleteDraw copies it into the
    /// view-difference tracker and clears it only when a draw finishes.
    /// </summary>
    private readonly DirtyRegionTracker _drawRegionBuilder;
    /// <summary>
    /// Snapshot read by the worker to build the clip region; reset once a render pass ends
    /// uninterrupted, or at once when CompleteDraw finds nothing to render.
    /// </summary>
    private readonly DirtyRegionTracker _viewDifferenceRegionBuilder;

    /// <summary>
    /// Set by CompleteDraw after a requested draw and consumed by the worker, which then rebuilds
    /// and clears _drawRegion before painting.
    /// </summary>
    private bool _regionChanged;
    /// <summary>
    /// Set by ReinitializeState; the worker turns it into a clear of the whole bitmap on its next
    /// pass.
    /// </summary>
    private bool _canvasReset;

    /// <summary>
    /// Guards only _backgroundOperation, so at most one UpdateBackground call is queued at any
    /// time.
    /// </summary>
    private readonly object _backgroundSyncObject = new object();
    private DispatcherOperation _backgroundOperation;

    /// <summary>
    /// Union of rectangles passed to ExpandDirtyRect, consumed and nulled by RedrawDirtyRect.
    /// </summary>
    private Rect2D? _dirtyRect;

    /// <summary>
    /// Fragments added on the calling side; FlushFragments moves them under lock(this) into
    /// _pendingFragments for the worker.
    /// </summary>
    private readonly ElementFragmentList _fragments = new ElementFragmentList();
    /// <summary>
    /// Fragments the worker paints with no clip; _pendingSecondaryFragments take precedence over
    /// these in each pass.
    /// </summary>
    private readonly ElementFragmentList _pendingFragments = new ElementFragmentList();

    private IntervalTimeChecker _drawIntervalCheckTimer;

    private DispatcherOperation _flushOperation;
    private DispatcherOperation _redrawOperation;

    /// <summary>
    /// True from RequestDraw until CompleteDraw; while set, PrepareElementsDrawer discards any
    /// half-finished drawer and starts over.
    /// </summary>
    private bool _drawRequested;

    /// <summary>
    /// Secondary fragments produced during a draw; CompleteDraw moves them to the pending list, and
    /// the worker paints those clipped to _drawRegion.
    /// </summary>
    private readonly ElementFragmentList _secondaryFragments = new ElementFragmentList();
    private readonly ElementFragmentList _pendingSecondaryFragments = new ElementFragmentList();

    /// <summary>
    /// Scroll offset accumulated by RequestDraw and handed to _pendingSecondaryFragments in
    /// PrepareElementsDrawer; while it or the pending list holds an offset, background updates are
    /// skipped.
    /// </summary>
    private Vector2? _offset;

    private ElementBlock[] _viewElementBlocks;
    private ElementBlock _viewElementBlock;
    private ElementIteratorFilter _viewElementIteratorFilter;
    private bool _enablesSelection;
    private ElementOperation[] _viewDifferenceOperations;
    private ElementsDrawer2D _elementsDrawer;
    private DispatcherOperation _drawOperation;

    /// <summary>
    /// Guards GraphicsContext and the bitmap target so disposal and resizing never run while the
    /// worker paints.
    /// </summary>
    private readonly object _gdiSyncObject = new object();

    /// <summary>
    /// Created with 15 and reset at the start of each render pass; each time it triggers, the
    /// painting loop checks for an interrupt.
    /// </summary>
    private IntervalTimeChecker _drawIntervalTimer;
    private Region _drawRegion;
    /// <summary>
    /// False after a full clear until some fragment is drawn, so repeated canvas resets with
    /// nothing drawn in between clear the bitmap only once.
    /// </summary>
    private bool _canClear = true;

    private Thread _workerThread;
    private CancellationTokenSource _cancellation;
    /// <summary>
    /// Three sync objects used by the worker: render requests, interrupt requests, and the worker's
    /// acknowledgement of an interrupt.
    /// </summary>
    private AutoResetEvent _renderRequestEvent;
    private AutoResetEvent _interruptEvent;
    private ManualResetEventSlim _interruptedEvent;

    #endregion

    //-----------------------------------------------------------------------------------------------

    #region Constructors

    public GdiBlockRenderer(RenderTargetGdi2D renderTarget)
      : base(renderTarget)
    {
        // The graphics context takes the render target's quality setting and is later attached to
        // this holder through AttachContext.
        GraphicsContext = new GraphicsContextGdi2D(base.RenderTarget.Quality);

        // Device context obtained for a null window handle; it is disposed, after _graphics, at
        // the end of Dispose.
        _sdcHandle = SafeDCHandle.GetDC(IntPtr.Zero);
        _graphics = Graphics.FromHdc(_sdcHandle.Handle);

        // Both trackers share _graphics for their emptiness checks, so neither may outlive it;
        // Dispose disposes their regions first.
        _drawRegionBuilder = new DirtyRegionTracker(_graphics);
        _viewDifferenceRegionBuilder = new DirtyRegionTracker(_graphics);
    }

    ~GdiBlockRenderer()
    {
        Dispose(false);
    }

    #endregion

    //-----------------------------------------------------------------------------------------------

    #region Properties

    private GraphicsContextGdi2D GraphicsContext { get; set; }

    /// <summary>
    /// Holds the WPF group that displays the bitmap; non-null marks that the target has already
    /// been created for the current root.
    /// </summary>
    private DrawingGroup DrawingRoot { get; set; }

    /// <summary>
    /// 描画先ビットマップを取得します。
    /// </summary>
    public new DibRenderTarget Model
    {
        // Model and RenderContext return the same object, the one SetDrawingRoot creates and
        // ResetState disposes.
        get { return aw; }
    }

    /// <summary>
    /// 描画先ビットマップを取得します。
    /// </summary>
    public new DibRenderTarget RenderContext
    {
        get { return aw; }
    }

    private bool IsWorkerRunning
    {
        get { return _workerThread != null; }
    }

    /// <summary>
    /// WaitOne(0) on an AutoResetEvent consumes the signal, so Set is called again to keep the
    /// interrupt latched for the worker's WaitAny, which acknowledges it.
    /// </summary>
    private bool IsInterruptRequested
    {
        get
        {
            if (!_interruptEvent.WaitOne(0, false))
            {
                return false;
            }

            _interruptEvent.Set();

            return true;
        }
    }

    #endregion

    //-----------------------------------------------------------------------------------------------

    #region Methods

    public ElementDrawContextGdi2D GetBlockContext()
    {
        // Lazily created and reused until ResetState clears it.
        if (_elementDrawContext == null)
        {
            _elementDrawContext = new DeferredDrawContextGdi2D(RenderTarget, this);
        }

        return _elementDrawContext;
    }

    /// <summary>
    /// Lazily created direct-draw context, cached the same way as the block context.
    /// </summary>
    public ElementDrawContextGdi2D GetFragmentContext()
    {
        if (_viewElementDrawContext == null)
        {
            _viewElementDrawContext = new DirectDrawContextGdi2D(RenderTarget, this);
        }

        return _viewElementDrawContext;
    }

    /// <summary>
    /// 描画結果を表示する描画グループを設定します。
    /// </summary>
    public void SetDrawingRoot(DrawingGroup drawing, int width, int height)
    {
        // With a root already set, width and height are ignored and only the existing target is
        // prepared for a new frame; call ResetState first to change size.
        if (DrawingRoot != null)
        {
            aw.PrepareFrame();
            return;
        }

        // Releasing the context's render resources before disposing the old target keeps the
        // context from holding objects of a disposed bitmap.
        lock (_gdiSyncObject)
        {
            if (aw != null)
            {
                GraphicsContext.ReleaseRenderResources();
                aw.Dispose();
                aw = null;
            }

            aw = new DibRenderTarget(width, height);
        }

        DrawingRoot = drawing;
    }

    /// <summary>
    /// Clears the root and both cached contexts, then disposes the target under the GDI lock, so
    /// the next SetDrawingRoot builds a new target.
    /// </summary>
    public void ResetState()
    {
        DrawingRoot = null;
        _elementDrawContext = _viewElementDrawContext = null;

        lock (_gdiSyncObject)
        {
            if (aw != null)
            {
                GraphicsContext.ReleaseRenderResources();
                aw.Dispose();
                aw = null;
            }
        }
    }

    public void UpdateBackgroundImage()
    {
        if (DrawingRoot == null) return;

        ImageDrawing image = null;

        // The first child is reused and cast to ImageDrawing, so a different drawing at index 0
        // makes the cast throw.
        if (DrawingRoot.Children.Count != 0)
        {
            image = (ImageDrawing)DrawingRoot.Children[0];
        }
        else
        {
            image = new ImageDrawing();
            DrawingRoot.Children.Add(image);
        }

        var source = RenderContext.Bitmap;

        image.Rect = new Rect(0.0, 0.0, source.Width, source.Height);
        image.ImageSource = source;
    }

    public void ClearDrawing()
    {
        if (DrawingRoot == null) return;

        DrawingRoot.Children.Clear();
    }

    private void AttachContext()
    {
        GraphicsContext.Attach(this);
    }

    /// <summary>
    /// Interrupts the worker and waits for it, signals cancellation, and waits up to 5000 ms for
    /// the thread to end before aborting it. The handles stay allocated until ReleaseWorker.
    /// </summary>
    public void StopWorker()
    {
        if (_workerThread == null) return;

        ResetAll();
        _cancellation.Cancel();

        if (_workerThread.Join(5000)) return;

        _workerThread.Abort();
        _workerThread.Join();
    }

    /// <summary>
    /// Stops the worker first so no render pass runs while the GDI objects below are released.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_workerThread != null)
        {
            StopWorker();
        }

        lock (_gdiSyncObject)
        {
            ResetState();
            CancelDraw();
            AbortPendingOperations();

            if (GraphicsContext != null)
            {
                GraphicsContext.Dispose();
                GraphicsContext = null;
            }

            ReleaseWorker();

            _drawRegionBuilder.DisposeRegion();
            _viewDifferenceRegionBuilder.DisposeRegion();

            _graphics.Dispose();
            _sdcHandle.Dispose();
        }
    }

    public void CloseRenderer()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void IDisposable.Dispose()
    {
        CloseRenderer();
    }

    /// <summary>
    /// Does nothing when no worker exists. Otherwise it interrupts and waits first, so the worker
    /// is not reading the lists and drawer state being cleared here.
    /// </summary>
    public void ResetAll()
    {
        if (!IsWorkerRunning) return;

        InterruptWorker(true);

        lock (this)
        {
            _secondaryFragments.ReleaseAll();
            _pendingSecondaryFragments.ReleaseAll();

            _viewElementBlocks = null;
            _viewElementBlock = null;
            _viewElementIteratorFilter = default(ElementIteratorFilter);
            _viewDifferenceOperations = null;
            _elementsDrawer = null;

            CancelDraw();

            _drawRequested = _regionChanged = false;
        }

        AbortBackgroundUpdate();
    }

    public void ResetDrawing()
    {
        ResetAll();
        ClearDrawing();
    }

    //-----------------------------------------------------------------------------------------------

    private void UpdateBackground()
    {
        // Clearing the operation first lets a new update be queued while this one runs.
        lock (_backgroundSyncObject)
        {
            _backgroundOperation = null;
        }

        lock (this)
        {
            // A scroll offset that has not been applied means the bitmap is not yet consistent
            // with the view, so it is not published.
            if (_offset.HasValue || _pendingSecondaryFragments.HasOffset) return;
        }

        UpdateBackgroundImage();

        lock (_gdiSyncObject)
        {
            if (GraphicsContext.Graphics == null) return;

            // Skipped when the context has no Graphics, which occurs after disposal.
            Model.Invalidate();
        }
    }

    /// <summary>
    /// Queued at Render priority; a second call while one is queued is ignored.
    /// </summary>
    private void BeginBackgroundUpdate()
    {
        lock (this)
        {
            if (_offset.HasValue || _pendingSecondaryFragments.HasOffset) return;
        }

        lock (_backgroundSyncObject)
        {
            if (_backgroundOperation != null) return;

            _backgroundOperation = Application.Current.Dispatcher.BeginInvoke(new Action(UpdateBackground), DispatcherPriority.Render);
        }
    }

    private void AbortBackgroundUpdate()
    {
        lock (_backgroundSyncObject)
        {
            if (_backgroundOperation != null)
            {
                _backgroundOperation.Abort();
                _backgroundOperation = null;
            }
        }
    }

    /// <summary>
    /// 再描画が必要な範囲を広げます。
    /// </summary>
    public void ExpandDirtyRect(Rect2D rect)
    {
        // The first rectangle starts the union; later ones widen it, so the union only grows until
        // RedrawDirtyRect consumes it.
        if (!_dirtyRect.HasValue)
        {
            _dirtyRect = rect;
            return;
        }

        _dirtyRect = Rect2D.Unite(_dirtyRect.Value, rect);
    }

    /// <summary>
    /// Fragments are flushed to the worker at once when the interval checker fires; otherwise one
    /// Normal-priority flush is queued, which batches fragments arriving close together.
    /// </summary>
    public void AddFragment(ElementDrawFragmentGdi2D fragment)
    {
        _fragments.Add(fragment);

        if (_drawIntervalCheckTimer == null)
        {
            _drawIntervalCheckTimer = new IntervalTimeChecker(100);
        }

        // Aborting the queued background update avoids publishing an image that is about to
        // change.
        if (_drawIntervalCheckTimer.Triggers())
        {
            AbortBackgroundUpdate();
            FlushFragments();
            return;
        }

        BeginFlushFragments();
    }

    /// <summary>
    /// Runs on the dispatcher. It turns the accumulated dirty rectangle, widened by the view's
    /// margin, into a draw request over all visible blocks.
    /// </summary>
    private void RedrawDirtyRect()
    {
        _redrawOperation = null;

        if (!_dirtyRect.HasValue) return;
        if (View == null) return;
        if (base.Model == null) return;

        var rect = _dirtyRect.Value;
        var margin = View.DrawBoundsMargin;

        if (margin.HasValue)
        {
            rect.Inflate((Vector2)margin.Value);
        }

        var rects = new[] { new RotatedRect2D(rect) };
        var blocks = base.Model.ElementBlocks.Visibles.ToArray();

        // enablesSelection is true, so BeginDraw queues the draw at Background rather than Send
        // priority.
        RequestDraw(null, rects, blocks, null, default(ElementIteratorFilter), true, null);

        _dirtyRect = null;
    }

    /// <summary>
    /// Only one redraw is queued at a time, and only when a dirty rectangle exists.
    /// </summary>
    private void BeginRedrawDirtyRect()
    {
        if (!_dirtyRect.HasValue) return;
        if (_redrawOperation != null) return;

        _redrawOperation = Application.Current.Dispatcher.BeginInvoke(new Action(RedrawDirtyRect), DispatcherPriority.Background);
    }

    /// <summary>
    /// Runs on the dispatcher or directly from AddFragment. It starts the worker if needed, hands
    /// the collected fragments over, and wakes the worker only when a graphics context exists.
    /// </summary>
    private void FlushFragments()
    {
        _flushOperation = null;

        StartWorker();

        lock (this)
        {
            if (_fragments.Count != 0)
            {
                _fragments.TransferTo(_pendingFragments);

                if (GraphicsContext != null)
                {
                    AttachContext();
                    RequestRender();
                }
            }
        }

        // Queued after the hand-off so any dirty rectangle recorded meanwhile is redrawn in a
        // later dispatcher pass.
        BeginRedrawDirtyRect();
    }

    private void BeginFlushFragments()
    {
        if (_flushOperation != null) return;

        _flushOperation = Application.Current.Dispatcher.BeginInvoke(new Action(FlushFragments), DispatcherPriority.Normal);
    }

    /// <summary>
    /// Interrupts without waiting, discards all fragments and queued flush or redraw operations,
    /// and marks the canvas for a full clear; with requestRender false the clear happens on the
    /// next render request.
    /// </summary>
    public void ReinitializeState(bool requestRender)
    {
        StartWorker();
        InterruptWorker(false);

        lock (this)
        {
            _fragments.ReleaseAll();
            _pendingFragments.ReleaseAll();

            AbortPendingOperations();

            // Read and cleared by the worker under the same lock.
            _canvasReset = true;

            AttachContext();

            if (requestRender)
            {
                RequestRender();
            }
        }
    }

    private void AbortPendingOperations()
    {
        if (_flushOperation != null)
        {
            _flushOperation.Abort();
            _flushOperation = null;
        }

        if (_redrawOperation != null)
        {
            _redrawOperation.Abort();
            _redrawOperation = null;
        }
    }

    /// <summary>
    /// Collected here and passed to the worker only by CompleteDraw.
    /// </summary>
    public void AddSecondaryFragment(ElementDrawFragmentGdi2D fragment)
    {
        _secondaryFragments.Add(fragment);
    }

    //-----------------------------------------------------------------------------------------------

    private void PrepareElementsDrawer()
    {
        // Runs on the dispatcher before each drawer slice; a drawer left from an interrupted slice
        // is reused unless a new draw was requested.
        StartWorker();

        Rect2D? clipRect = null;

        lock (this)
        {
            // A new request invalidates queued secondary fragments and the half-run drawer; no
            // tracked rectangles (nothing, or the whole area) means the whole canvas is reset.
            if (_drawRequested)
            {
                _pendingSecondaryFragments.ReleaseAll();
                _elementsDrawer = null;

                if (_drawRegionBuilder.IsEmpty)
                {
                    ReinitializeState(false);
                }

                AttachContext();
            }

            // The clip comes from the tracker's bounds, which are null for the whole area, so the
            // drawer then draws without a clip.
            if (_elementsDrawer == null)
            {
                clipRect = _drawRegionBuilder.Bounds;
            }

            // Moving the offset into the pending list lets the worker scroll the bitmap in order
            // with the fragments that follow.
            if (_offset.HasValue)
            {
                _pendingSecondaryFragments.AddOffset(_offset.Value);
                _offset = null;
            }
        }

        if (_elementsDrawer != null) return;

        // Built outside the lock; the settings come from the last RequestDraw call.
        _elementsDrawer = View.CreateElementsDrawer();
        // The lambda reads _viewElementBlock each time it runs, so a fixed block, when set,
        // overrides the block the drawer passes.
        _elementsDrawer.GetContext = block => RenderTarget.GetElementDrawContext(ElementDrawMethod.Block, _viewElementBlock ?? block);
        _elementsDrawer.ClipRect = clipRect;
        _elementsDrawer.InstallmentTime = INSTALLMENT_TIME;
        _elementsDrawer.Blocks = _viewElementBlocks;
        _elementsDrawer.EnablesSelection = _enablesSelection;
        _elementsDrawer.Operations = _viewDifferenceOperations;

        // A default filter is not assigned, leaving the drawer's own filter in place.
        if (_viewElementIteratorFilter != default(ElementIteratorFilter))
        {
            _elementsDrawer.Filter = _viewElementIteratorFilter;
        }
    }

    /// <summary>
    /// Runs after every drawer slice. It hands the requested region to the worker and, when the
    /// draw finished, clears the request so the next DrawBlocks starts clean.
    /// </summary>
    private void CompleteDraw(bool completed)
    {
        lock (this)
        {
            if (_drawRequested)
            {
                _drawRequested = false;
                // Only the first slice after a request marks the region changed, so the worker
                // clears that area once per request.
                _regionChanged = true;
            }

            _drawRegionBuilder.CopyTo(_viewDifferenceRegionBuilder);
            _secondaryFragments.TransferTo(_pendingSecondaryFragments);

            // With no region change and no secondary fragments, the worker has nothing to clip, so
            // the snapshot is dropped immediately.
            if (_regionChanged || _pendingSecondaryFragments.Count != 0)
            {
                RequestRender();
            }
            else
            {
                _viewDifferenceRegionBuilder.Reset();
            }

            if (completed)
            {
                _drawRegionBuilder.Reset();

                _viewElementBlocks = null;
                _viewElementBlock = null;
                _viewElementIteratorFilter = default(ElementIteratorFilter);
                _enablesSelection = false;
                _viewDifferenceOperations = null;
                _elementsDrawer = null;
            }
        }
    }

    /// <summary>
    /// Runs on the dispatcher. A Completed result clears the draw state, and Interrupt queues
    /// another slice at Background priority that reuses the same drawer.
    /// </summary>
    private void DrawBlocks()
    {
        _drawOperation = null;

        if (base.Model == null) return;

        PrepareElementsDrawer();

        var result = _elementsDrawer.Draw();

        CompleteDraw(result == ElementsDrawerResult.Completed);

        if (result == ElementsDrawerResult.Interrupt)
        {
            BeginDraw(false);
        }
    }

    /// <summary>
    /// Send priority is used for urgent draws; a draw already queued keeps its priority and the new
    /// call is ignored.
    /// </summary>
    private void BeginDraw(bool urgent)
    {
        if (_drawOperation != null) return;

        _drawOperation = Application.Current.Dispatcher.BeginInvoke(
          new Action(DrawBlocks),
          urgent ? DispatcherPriority.Send : DispatcherPriority.Background);
    }

    /// <summary>
    /// 指定範囲の要素ブロックの描画を要求します。
    /// </summary>
    public void RequestDraw(Vector2? offset, RotatedRect2D[] rects, ElementBlock[] blocks, ElementBlock block, ElementIteratorFilter filter, bool enablesSelection, params ElementOperation[] operations)
    {
        // Rects of null marks the whole area dirty. Settings replace any earlier request, but
        // rectangles and offsets accumulate: offsets (5,0) and then (3,2) give a pending offset of
        // (8,2).
        _drawRegionBuilder.AddRotatedRects(rects);
        _drawRequested = true;

        if (offset.HasValue)
        {
            if (_offset.HasValue)
            {
                _offset = _offset.Value + offset.Value;
            }
            else
            {
                _offset = offset;
            }
        }

        _viewElementBlocks = blocks;
        _viewElementBlock = block;
        _viewElementIteratorFilter = filter;
        _enablesSelection = enablesSelection;
        _viewDifferenceOperations = operations;

        // Draws without selection are treated as urgent and queued at Send priority.
        BeginDraw(!enablesSelection);
    }

    /// <summary>
    /// 指定範囲の要素ブロックの描画を要求します。
    /// </summary>
    public void RequestDraw(Vector2? offset, RotatedRect2D[] rects, ElementBlock blocks, ElementBlock block, ElementIteratorFilter filter, bool enablesSelection, params ElementOperation[] operations)
    {
        RequestDraw(offset, rects, new[] { blocks }, block, filter, enablesSelection, operations);
    }

    /// <summary>
    /// Aborts only the queued operation; a drawer already created stays until the next request or
    /// completion.
    /// </summary>
    public void CancelDraw()
    {
        if (_drawOperation == null) return;

        _drawOperation.Abort();
        _drawOperation = null;
    }

    //-----------------------------------------------------------------------------------------------

    private void ClearRegion(Graphics graphics, Region region)
    {
        // A null region, which BuildRegion returns for the whole area or no rectangles, clears the
        // entire bitmap.
        if (region == null)
        {
            Model.ClearTransparent(graphics);
            return;
        }

        // SourceCopy makes the transparent brush replace pixels; with blending, a transparent fill
        // would leave them unchanged.
        var mode = graphics.CompositingMode;
        graphics.CompositingMode = CompositingMode.SourceCopy;
        // The region is built in device coordinates, so the device transform is restored for the
        // fill and the current transform put back afterwards.
        GraphicsContext.RestoreDeviceTransform();

        try
        {
            graphics.FillRegion(System.Drawing.Brushes.Transparent, region);
        }
        finally
        {
            GraphicsContext.ApplyCurrentTransform();
            graphics.CompositingMode = mode;
        }
    }

    private void ScrollRegion(Graphics graphics, Vector2 offset)
    {
        Model.CopyVisibleRegion(GraphicsContext.CameraShiftDeviceRect, offset);
    }

    /// <summary>
    /// Runs on the worker thread. It gathers work under lock(this), then scrolls, clears and paints
    /// in that order under _gdiSyncObject, returning early whenever the context's Graphics has
    /// gone.
    /// </summary>
    private void RenderPendingFragments()
    {
        if (GraphicsContext == null) return;

        if (_drawIntervalTimer == null)
        {
            _drawIntervalTimer = new IntervalTimeChecker(15);
        }

        // Measures this pass's batches from now; the 15-unit interval bounds how long the GDI lock
        // is held between interrupt checks.
        _drawIntervalTimer.Reset();

        var redrawRegion = false;
        var clearAll = false;
        Graphics graphics = null;
        Region clip = null;
        Vector2? offset = null;
        ElementDrawFragmentGdi2D[] fragments = null;

        // A pending interrupt skips the whole pass and stays latched for the worker loop to
        // acknowledge.
        if (IsInterruptRequested) return;

        lock (this)
        {
            // A changed region invalidates the cached clip, which is rebuilt just below from the
            // new snapshot.
            if (_regionChanged)
            {
                _regionChanged = false;
                redrawRegion = true;

                if (_drawRegion != null)
                {
                    _drawRegion.Dispose();
                    _drawRegion = null;
                }
            }

            if (_canvasReset)
            {
                _canvasReset = false;
                clearAll = true;
            }

            // Null is kept when the snapshot has no rectangles or covers the whole area, in which
            // case clearing affects the whole bitmap.
            if (_drawRegion == null)
            {
                var matrix = GraphicsContext.SectionToDeviceMatrix;
                var scaling = GraphicsContext.SectionToDeviceScaling;
                var viewport = GraphicsContext.ViewportBounds;

                _drawRegion = _viewDifferenceRegionBuilder.BuildRegion(matrix, scaling, viewport);
            }

            lock (_gdiSyncObject)
            {
                graphics = GraphicsContext.AcquireGraphics(base.RenderContext, redrawRegion || clearAll);
            }

            if (graphics == null) return;

            // The offset is taken before any fragment is drawn so the scroll is applied to the old
            // content first.
            offset = _pendingSecondaryFragments.TakeOffset();

            ElementFragmentList source = null;

            // Only one list is drained per pass: secondary fragments, clipped to the draw region,
            // win over primary ones.
            if (_pendingSecondaryFragments.Count != 0)
            {
                clip = _drawRegion;
                source = _pendingSecondaryFragments;
            }
            else if (_pendingFragments.Count != 0)
            {
                source = _pendingFragments;
            }

            // Copying then releasing the list lets the UI side add new fragments while this pass
            // paints outside lock(this).
            if (source != null && source.Count != 0)
            {
                fragments = source.ToArray();
                source.ReleaseAll();
            }
        }

        var interrupted = false;
        var drawn = false;

        if (offset.HasValue)
        {
            lock (_gdiSyncObject)
            {
                if (GraphicsContext.Graphics == null) return;

                ScrollRegion(graphics, offset.Value);
            }
        }

        // A region redraw clears only the changed area; a full clear happens only when no region
        // redraw is pending and _canClear allows it.
        if (redrawRegion)
        {
            if (_canClear)
            {
                lock (_gdiSyncObject)
                {
                    if (GraphicsContext.Graphics == null) return;

                    ClearRegion(graphics, _drawRegion);
                }

                drawn = true;
            }
        }
        else if (clearAll && _canClear)
        {
            lock (_gdiSyncObject)
            {
                if (GraphicsContext.Graphics == null) return;

                ClearRegion(graphics, null);
            }

            // Blocks further full clears until a fragment is drawn again.
            _canClear = false;
            drawn = true;
        }

        if (fragments != null)
        {
            lock (_gdiSyncObject)
            {
                if (GraphicsContext.Graphics == null) return;

                GraphicsContext.SetClip(clip);
            }

            // The outer loop publishes progress between batches; the inner loop paints one batch
            // while holding the GDI lock.
            var index = 0;

            while (index < fragments.Length)
            {
                // Queues a UI refresh of what has been painted so far before taking the lock
                // again.
                if (drawn)
                {
                    BeginBackgroundUpdate();
                    drawn = false;
                }

                lock (_gdiSyncObject)
                {
                    if (GraphicsContext.Graphics == null) return;

                    while (index < fragments.Length)
                    {
                        fragments[index++].DrawSafely(GraphicsContext);
                        _canClear = true;
                        drawn = true;

                        // When the timer triggers, the batch ends and the lock is released; an
                        // interrupt found at that point also ends the pass.
                        if (!_drawIntervalTimer.Triggers()) continue;

                        interrupted = IsInterruptRequested;
                        break;
                    }
                }

                if (interrupted) break;
            }
        }

        // Publishes the last batch, or a clear with no fragments.
        if (drawn)
        {
            BeginBackgroundUpdate();
        }

        // The snapshot is kept when interrupted or when a newer region change arrived, so the next
        // pass still clips and clears that area.
        lock (this)
        lock (_gdiSyncObject)
        {
            if (GraphicsContext.Graphics == null) return;

            GraphicsContext.EndRender();

            if (!interrupted && !_regionChanged)
            {
                _viewDifferenceRegionBuilder.Reset();
            }
        }
    }

    private void DisposeDrawRegion()
    {
        if (_drawRegion != null)
        {
            _drawRegion.Dispose();
            _drawRegion = null;
        }
    }

    //-----------------------------------------------------------------------------------------------

    private void WorkerLoop()
    {
        // The thread name comes from a decoded string.
        Thread.CurrentThread.Name = ModelViewControlGdi2D.DecodeString("", 18);

        // WaitAny reports the lowest signalled index, so cancellation beats an interrupt and an
        // interrupt beats a render request.
        var handles = new WaitHandle[] { _cancellation.Token.WaitHandle, _interruptEvent, _renderRequestEvent };

        while (true)
        {
            // Render requests are an AutoResetEvent, so several RequestRender calls before a pass
            // wake the loop once.
            var index = WaitHandle.WaitAny(handles);

            if (index == 0)
            {
                _interruptedEvent.Set();
                DisposeDrawRegion();
                return;
            }

            // Acknowledges the interrupt for InterruptWorker; waiting on the AutoResetEvent has
            // consumed the signal.
            if (index == 1)
            {
                _interruptedEvent.Set();
                continue;
            }

            // The worker ends without rendering once the application or its dispatcher is gone.
            if (Application.Current == null) return;

            var dispatcher = Application.Current.Dispatcher;

            if (dispatcher.HasShutdownStarted) return;

            RenderPendingFragments();
        }
    }

    private void StartWorker()
    {
        if (_workerThread != null) return;

        // All sync objects exist before the thread starts, since WorkerLoop reads them at once.
        _cancellation = new CancellationTokenSource();
        _renderRequestEvent = new AutoResetEvent(false);
        _interruptEvent = new AutoResetEvent(false);
        _interruptedEvent = new ManualResetEventSlim();

        _workerThread = new Thread(WorkerLoop);
        // A background thread does not keep the process alive.
        _workerThread.IsBackground = true;
        _workerThread.Start();
    }

    private void ReleaseWorker()
    {
        if (_workerThread == null) return;

        _cancellation.Dispose();
        _renderRequestEvent.Dispose();
        _interruptEvent.Dispose();
        _interruptedEvent.Dispose();

        _cancellation = null;
        _renderRequestEvent = null;
        _interruptEvent = null;
        _interruptedEvent = null;
        _workerThread = null;
    }

    /// <summary>
    /// Requires a started worker; before StartWorker the event is null.
    /// </summary>
    private void RequestRender()
    {
        _renderRequestEvent.Set();
    }

    /// <summary>
    /// Returns at once if there is no worker or it has ended. Pending render requests are dropped,
    /// and with wait true the caller spins until the worker acknowledges or exits.
    /// </summary>
    private void InterruptWorker(bool wait)
    {
        if (_workerThread == null) return;
        if (_workerThread.Join(0)) return;

        _renderRequestEvent.Reset();
        _interruptedEvent.Reset();
        _interruptEvent.Set();

        if (!wait) return;

        while (!_workerThread.Join(0))
        {
            if (_interruptedEvent.Wait(0)) return;
        }
    }

    #endregion

    //-----------------------------------------------------------------------------------------------

    private sealed class DirtyRegionTracker
    {
        #region Variables

        /// <summary>
        /// Once more than this many rectangles are stored, AppendRects merges all but the first ten
        /// into the first one.
        /// </summary>
        private const int ITERATE_COUNT = 100;

        /// <summary>
        /// Surface used only for Region.IsEmpty; the tracker does not own it.
        /// </summary>
        private readonly Graphics _graphics;

        /// <summary>
        /// Marks the whole area dirty; while set no rectangles are kept and further rectangles are
        /// ignored.
        /// </summary>
        private bool _isWhole;
        private Rect2D _bounds;
        private Region _region;

        /// <summary>
        /// Matrix used for the last build; a different matrix forces the cached region to be
        /// rebuilt.
        /// </summary>
        private Matrix2D _prevMatrix;

        private readonly List<RotatedRect2D> _rects = new List<RotatedRect2D>();

        #endregion

        //-----------------------------------------------------------------------------------------------

        #region Constructors

        public DirtyRegionTracker(Graphics graphics)
        {
            _graphics = graphics;
            this.Reset();
        }
        #endregion

        //-----------------------------------------------------------------------------------------------

        #region Properties

        public bool IsEmpty
        {
            // True both with no rectangles and when the whole area is marked, so callers treat
            // both as having no bounded region: Bounds and BuildRegion return null for either.
            get
            {
                if (_isWhole)
                {
                    return true;
                }

                if (_rects.Count == 0)
                {
                    return true;
                }

                return false;
            }
        }

        public Rect2D? Bounds
        {
            get
            {
                if (IsEmpty)
                {
                    return null;
                }

                return _bounds;
            }
        }

        #endregion

        //-----------------------------------------------------------------------------------------------

        private static Polygon2D Transform(RotatedRect2D rect, double inflate, Matrix2D matrix, Rect2D viewport)
        {
            // A rectangle inside the viewport keeps its rotation; one crossing the edge is
            // replaced by the axis-aligned overlap of its rough bounds with the viewport.
            if (rect.IsContainedBy(viewport))
            {
                rect.Inflate(inflate);
            }
            else
            {
                var bounds = Rect2D.Intersect(rect.RoughBounds, viewport);
                bounds.Inflate(inflate);

                rect = new RotatedRect2D(bounds);
            }

            return RotatedRect2D.Transform(rect, matrix);
        }

        //-----------------------------------------------------------------------------------------------

        public Region BuildRegion(Matrix2D matrix, double scaling, Rect2D viewport)
        {
            // Null tells ClearRegion to clear the whole bitmap.
            if (IsEmpty) return null;

            var matrixChanged = matrix.M11 != _prevMatrix.M11
                             || matrix.M12 != _prevMatrix.M12
                             || matrix.M21 != _prevMatrix.M21
                             || matrix.M22 != _prevMatrix.M22
                             || matrix.M31 != _prevMatrix.M31
                             || matrix.M32 != _prevMatrix.M32;

            _prevMatrix = matrix;

            if (_region == null)
            {
                _region = new Region();
                _region.MakeEmpty();
            }

            // The cached region is reused while the matrix is unchanged and the region has
            // content; adding, copying or resetting empties it and forces a rebuild.
            if (matrixChanged || _region.IsEmpty(_graphics))
            {
                var context = new RegionTransformContext();

                // Widened by a tenth of its size, e.g. a 1000 × 800 viewport passes (100, 80) to
                // Inflate, so rectangles just off-screen are not cut at the edge.
                viewport.Inflate(viewport.Size / 10.0);
                _region.MakeEmpty();

                context.matrix = matrix;
                // With a scaling of 2, rectangles are inflated by 0.5 before the matrix is
                // applied.
                context.scale = 1.0 / scaling;
                context.viewport = viewport;

                var createPolygons = _rects.Select(context.Transform);

                foreach (var polygon in createPolygons)
                {
                    using (var graphicsPath = new GraphicsPath())
                    {
                        graphicsPath.AddPolygon(CyteNo.TrendX.Graphics.Gdi.GeometryConverter.ToGdi(polygon.Points).ToArray());
                        _region.Union(graphicsPath);
                    }
                }
            }

            // A clone is returned because the caller disposes the region it receives, while this
            // tracker keeps its cached copy.
            return _region.Clone();
        }

        //-----------------------------------------------------------------------------------------------

        public void DisposeRegion()
        {
            if (_region != null)
            {
                _region.Dispose();
                _region = null;
            }
        }

        private void ClearRegion()
        {
            if (_region != null)
            {
                _region.MakeEmpty();
            }
        }

        //-----------------------------------------------------------------------------------------------

        // 矩形をクリアします。
        public void Reset()
        {
            _isWhole = false;
            _rects.Clear();

            _bounds = Rect2D.Empty;

            this.ClearRegion();
        }

        /// <summary>
        /// Drops all rectangles and bounds before marking the whole area, which makes the rectangle
        /// list irrelevant.
        /// </summary>
        private void SetWhole()
        {
            this.Reset();
            _isWhole = true;
        }

        //-----------------------------------------------------------------------------------------------

        private void AppendRects(IList<RotatedRect2D> rects)
        {
            _rects.AddRange(rects);

            // For 105 rectangles, the bounds of rectangles 10 to 104 are united with rectangle 0's
            // bounds, the list is cut to ten, and rectangle 0 becomes that union.
            if (_rects.Count > ITERATE_COUNT)
            {
                var bounds = _rects.Skip(10).Select(rect => rect.Bounds);
                var initialValue = _rects[0].Bounds;

                var united = bounds.Aggregate(initialValue, (result, rect) => Rect2D.Unite(result, rect));

                _rects.RemoveRange(10, _rects.Count - 10);
                _rects[0] = new RotatedRect2D(united);
            }
        }

        /// <summary>
        /// Returns false when the whole area is already marked; a null array marks the whole area.
        /// </summary>
        public bool AddRotatedRects(RotatedRect2D[] rects)
        {
            if (_isWhole)
            {
                return false;
            }

            if (rects == null)
            {
                this.SetWhole();
                return true;
            }

            this.AppendRects(rects);

            for (var i = 0; i < rects.Length; i++)
            {
                _bounds.Unite(rects[i].Bounds);
            }

            this.ClearRegion();

            return true;
        }

        /// <summary>
        /// Replaces the target's contents with this tracker's state; the target rebuilds its region
        /// on the next BuildRegion.
        /// </summary>
        public void CopyTo(DirtyRegionTracker target)
        {
            target.Reset();
            target._isWhole = _isWhole;
            target._rects.AddRange(_rects);
            target._bounds = _bounds;
            target.ClearRegion();
        }

        /// <summary>
        /// Adds this tracker's rectangles and bounds into the target; a whole-area mark on either
        /// side leaves the target marked whole.
        /// </summary>
        public void MergeFrom(DirtyRegionTracker target)
        {
            if (_isWhole)
            {
                target.SetWhole();
                return;
            }

            if (target._isWhole)
            {
                return;
            }

            target.AppendRects(_rects);
            target._bounds.Unite(_bounds);
            target.ClearRegion();
        }

        //-----------------------------------------------------------------------------------------------

        private sealed class RegionTransformContext
        {
            /// <summary>
            /// Parameters captured for the Select projection in BuildRegion, which calls Transform
            /// once per stored rectangle.
            /// </summary>
            public Matrix2D matrix;
            public double scale;
            public Rect2D viewport;

            public Polygon2D Transform(RotatedRect2D rect)
            {
                return DirtyRegionTracker.Transform(rect, scale, matrix, viewport);
            }
        }
    }
}
