/*
 * Renders a 3D view into an off-screen Direct3D 9 surface on a dedicated background thread and
 * shows the result in WPF through a D3DImage held in a DrawingGroup. UI-thread callers queue
 * element draw fragments and dirty 3D bounds into pending buffers. FlushFragments and CompleteDraw
 * move these into render buffers, and CheckDevice then signals the render thread. The render
 * thread clears and redraws the background scene, replays fragments in 60 ms slices and posts
 * uploads of the dirty pixel rectangles back to the dispatcher. Element drawing itself runs as
 * dispatcher steps of an elements drawer that can suspend and resume. Buffers and flags are
 * guarded by lock(this), the scene snapshot by a spin lock, the surface by surfaceLock and the
 * queued upload by uploadLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using D3DRect = CyteNo.TrendX.Graphics.Direct3D9.Rect;
using Rect = System.Windows.Rect;

/// <summary>
/// Owns the render thread, the scene snapshot and the surface for one view; it is disposed through
/// DisposeRenderer, IDisposable.Dispose or the finalizer.
/// </summary>
internal sealed class ElementRenderTarget : ElementRenderTargetBase, IDisposable
{
    /// <summary>
    /// Shared slice length: the fragment flush throttle, the render thread's upload cadence and the
    /// elements drawer's installment time all use this value.
    /// </summary>
    private const int DrawIntervalMilliseconds = 60;
    /// <summary>
    /// Compared against Direct3DException.ErrorCode in CheckDevice to choose the recovery path.
    /// </summary>
    private const int DeviceLostError = -2005530520;
    private const int DeviceNotResetError = -2005530519;

    /// <summary>
    /// Guarded by uploadLock, because it is set from the render thread and cleared on the
    /// dispatcher; a non-null value means an upload is queued.
    /// </summary>
    private DispatcherOperation uploadOperation;
    private SheetRendererDirect3D9 sheetRenderer;
    private WireframeBoxRenderer homeAreaRenderer;
    private GraduationRenderer gridRenderer;
    private EditToolRenderer editToolRenderer;
    private Direct3DSceneRenderer snapRenderer;
    private uint backgroundColor;
    private SheetRendererDirect3D9.RenderParams sheetParams;
    private WireframeBoxRenderer.RenderParameters homeAreaParams;
    private GraduationRenderer.GridLayoutState gridState;
    private EditToolRenderer.EditToolData editToolData;
    private Direct3DSceneRenderer.DrawRequest snapDrawRequest;
    private Matrix4 worldRenderMatrix;
    /// <summary>
    /// Non-null from StartRenderThread until DisposeThreadObjects; IsRenderThreadRunning tests only
    /// this reference.
    /// </summary>
    private Thread renderThread;
    private CancellationTokenSource cancellation;
    /// <summary>
    /// Auto-reset signal that wakes the render thread to run RenderFragments.
    /// </summary>
    private AutoResetEvent drawEvent;
    /// <summary>
    /// Auto-reset signal asking the render thread to abandon its current pass; IsInterrupted
    /// re-sets it after peeking.
    /// </summary>
    private AutoResetEvent interruptEvent;
    /// <summary>
    /// Set by the render thread when it has seen an interrupt or cancellation;
    /// InterruptRenderThread waits on it.
    /// </summary>
    private ManualResetEventSlim idleEvent;
    /// <summary>
    /// Tells the next RenderFragments pass to clear and redraw the scene and to recompute dirty
    /// rectangles; read and written under lock(this).
    /// </summary>
    private bool needsFullRedraw;
    private IntervalTimeChecker fragmentTimer;
    /// <summary>
    /// True from AddDrawFragment until ApplySnapResult; while set, RenderIfDirty leaves the
    /// signalling to the queued flush.
    /// </summary>
    private bool fragmentsPending;
    private DispatcherOperation flushOperation;
    private bool drawRequested;
    private ElementBlock[] blocks;
    private ElementBlock contextBlock;
    private bool lightweight;
    private ElementIteratorFilter? filter;
    private bool enablesSelection;
    private ElementOperation[] operations;
    private ElementsDrawer3D elementsDrawer;
    private DispatcherOperation drawOperation;
    private IntervalTimeChecker renderTimer;
    /// <summary>
    /// Dirty pixel rectangles of the last render pass; they are reused on later passes until a full
    /// redraw sets them back to null.
    /// </summary>
    private Int32Rect[] dirtyRects;
    private readonly bool drawsBackground;
    private readonly bool drawsEditTools;
    private readonly bool drawsSnap;
    private ElementDrawContextDirect3D9 drawContext;
    private RenderSurface surface;
    /// <summary>
    /// Set by HideDrawing when an upload is already queued, so that the RestoreOpacity call made by
    /// that upload is skipped once.
    /// </summary>
    private bool suppressNextRestore;
    private DrawingGroup drawingGroup;

    /// <summary>
    /// Guards only uploadOperation, which both the render thread and the dispatcher touch.
    /// </summary>
    private readonly object uploadLock = new object();
    /// <summary>
    /// SpinLock is a mutable struct, so this field is not readonly and is passed by ref; a copy
    /// would lock a different instance.
    /// </summary>
    private SpinLock snapshotLock = new SpinLock(false);
    private bool needsGridRebuild = true;
    /// <summary>
    /// Dirty bounds collected from draw requests on the UI side; CompleteDraw copies them into
    /// renderBounds for the render thread.
    /// </summary>
    private readonly ElementBoundsTracker pendingBounds = new ElementBoundsTracker();
    private readonly ElementBoundsTracker renderBounds = new ElementBoundsTracker();
    /// <summary>
    /// Fragments added on the UI side; they move to renderFragments under lock(this), and the
    /// render thread then drains that buffer.
    /// </summary>
    private ElementFragmentBuffer pendingFragments = new ElementFragmentBuffer();
    private ElementFragmentBuffer renderFragments = new ElementFragmentBuffer();
    /// <summary>
    /// Held around every BeginDraw/EndDraw session and every UploadToImage call, so the dispatcher
    /// never copies a surface that is half drawn.
    /// </summary>
    private readonly object surfaceLock = new object();
    private ElementDrawFragmentContextDirect3D9 fragmentContext = new ElementDrawFragmentContextDirect3D9();

    public ElementRenderTarget(ControlRenderTargetDirect3D9 controlTarget, bool drawsBackground, bool drawsEditTools, bool drawsSnap)
        : base(controlTarget)
    {
        this.drawsBackground = drawsBackground;
        this.drawsEditTools = drawsEditTools;
        this.drawsSnap = drawsSnap;
    }

    ~ElementRenderTarget()
    {
        Dispose(false);
    }

    /// <summary>
    /// Reads the queued upload under uploadLock, because the render thread may be queueing one at
    /// the same moment.
    /// </summary>
    private bool IsUploadPending
    {
        get
        {
            lock (uploadLock)
            {
                return uploadOperation != null;
            }
        }
    }

    private bool IsRenderThreadRunning
    {
        get { return renderThread != null; }
    }

    /// <summary>
    /// Peeks the auto-reset interrupt event without blocking. Because a successful WaitOne consumes
    /// the signal, it is set again so that later checks and the render thread's WaitAny still see
    /// it.
    /// </summary>
    private bool IsInterrupted
    {
        get
        {
            if (interruptEvent.WaitOne(0, false))
            {
                interruptEvent.Set();
                return true;
            }
            return false;
        }
    }

    private DrawingGroup Drawing
    {
        get { return drawingGroup; }
        set { drawingGroup = value; }
    }

    private ElementDrawFragmentContextDirect3D9 FragmentContext
    {
        get { return fragmentContext; }
    }

    public RenderSurface CurrentSurface
    {
        get { return surface; }
    }

    /// <summary>
    /// Dispatcher callback queued by RequestUpload, with state holding the dirty rectangles (null
    /// is passed through as is). The queued marker is cleared first, so the render thread can queue
    /// the next upload while this one copies.
    /// </summary>
    private object UploadSurface(object state)
    {
        lock (uploadLock)
        {
            uploadOperation = null;
        }
        RenderSurface current = CurrentSurface;
        if (current == null)
        {
            return null;
        }
        if (Drawing == null)
        {
            return null;
        }
        // Relies on InitializeDrawing having put the ImageDrawing at Children[0].
        ImageDrawing imageDrawing = (ImageDrawing)Drawing.Children[0];
        D3DImage image = (D3DImage)imageDrawing.ImageSource;
        double imageWidth = imageDrawing.ImageSource.Width;
        double imageHeight = imageDrawing.ImageSource.Height;
        uint surfaceWidth = current.Width;
        uint surfaceHeight = current.Height;
        // The image rectangle starts at zero size in InitializeDrawing and is brought in line with
        // the surface size here, before the first copy or after a resize.
        if (surfaceWidth != imageWidth || surfaceHeight != imageHeight)
        {
            imageDrawing.Rect = new Rect(0d, 0d, surfaceWidth, surfaceHeight);
        }
        lock (surfaceLock)
        {
            current.UploadToImage(image, (Int32Rect[])state);
        }
        // Shows the drawing again after HideDrawing, unless suppressNextRestore asks for this call
        // to be skipped.
        RestoreOpacity();
        return null;
    }

    /// <summary>
    /// Coalesces uploads: while one is queued, further calls are ignored, so the queued upload
    /// keeps the rectangles passed first. Send priority runs it ahead of other dispatcher work.
    /// </summary>
    private void RequestUpload(Int32Rect[] rects)
    {
        lock (uploadLock)
        {
            if (uploadOperation == null)
            {
                uploadOperation = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DispatcherOperationCallback(UploadSurface), rects);
            }
        }
    }

    /// <summary>
    /// Cancels a queued upload, if any; an upload that has already started is not affected.
    /// </summary>
    private void AbortUpload()
    {
        lock (uploadLock)
        {
            if (uploadOperation != null)
            {
                uploadOperation.Abort();
                uploadOperation = null;
            }
        }
    }

    /// <summary>
    /// Rebuilds the sheet snapshot, or leaves it null when there is no enabled sheet or the sheet
    /// does not clip. Runs inside the snapshot spin lock.
    /// </summary>
    private void UpdateSheetParams()
    {
        sheetParams = null;
        Sheet sheet = TargetView.EnabledSheet;
        if (sheet == null)
        {
            return;
        }
        if (!sheet.Clips)
        {
            return;
        }
        SheetRendererDirect3D9.RenderParams renderParams = new SheetRendererDirect3D9.RenderParams();
        sheetParams = renderParams;
        renderParams.IsEnabled = sheet.IsVisible;
        renderParams.FillRect = sheet.ContentSheetRect;
        renderParams.OutlineRect = sheet.ContentPrintRect;
        renderParams.Transform = TargetView.ScreenMatrix.LocalToWorld;
        // Shifting both rectangles by the negated fill center puts the fill rectangle's center at
        // the origin and keeps the outline in the same place relative to it.
        Vector2 offset = -renderParams.FillRect.Center;
        renderParams.FillRect.Origin = renderParams.FillRect.Origin + offset;
        renderParams.OutlineRect.Origin = renderParams.OutlineRect.Origin + offset;
    }

    /// <summary>
    /// The home area snapshot stays null when the area is hidden or its color is fully transparent
    /// (alpha 0).
    /// </summary>
    private void UpdateHomeAreaParams()
    {
        homeAreaParams = null;
        HomeArea homeArea = TargetView.EnabledHomeArea;
        if (!homeArea.IsVisible)
        {
            return;
        }
        Color color = homeArea.Color;
        if (color.A == 0)
        {
            return;
        }
        WireframeBoxRenderer.RenderParameters parameters = new WireframeBoxRenderer.RenderParameters();
        homeAreaParams = parameters;
        parameters.Color = ColorType.ToArgb(homeArea.Color);
        parameters.Bounds = homeArea.Rect;
    }

    /// <summary>
    /// The grid snapshot is produced only for an active grid with at least one area, a 3D snap
    /// result, a non-screen input target and a plane matrix; in every other case it stays null.
    /// </summary>
    private void UpdateGridState(SnapResult snap)
    {
        gridState = null;
        Grid grid = TargetView.EnabledGrid;
        if (!grid.IsActive)
        {
            return;
        }
        if (((ObservableList<GridArea>)grid.Areas).Count == 0)
        {
            return;
        }
        SnapResult3D snap3D = snap as SnapResult3D;
        if (snap3D == null)
        {
            return;
        }
        InputTarget inputTarget = snap.InputTarget;
        if (inputTarget == InputTarget.Screen || inputTarget == InputTarget.ScreenPlane)
        {
            return;
        }
        MatrixPair4? planeMatrix = snap.PlaneMatrix;
        if (!planeMatrix.HasValue)
        {
            return;
        }
        GraduationRenderer.GridLayoutState state = new GraduationRenderer.GridLayoutState();
        gridState = state;
        // Hands the pending rebuild flag to this snapshot and then clears it at the end of the
        // method, so only one snapshot asks for a rebuild until RequestRedraw sets the flag again.
        state.NeedsRebuild = needsGridRebuild;
        state.Transform = snap.PlaneMatrix.Value;
        // Cloned so that the render thread reads a grid the UI side cannot change under it.
        state.Grid = grid.Clone();
        state.Bounds = TargetView.EditArea;
        needsGridRebuild = false;
    }

    private void UpdateEditToolData()
    {
        editToolData = null;
        EditTools editTools = TargetView.EnabledEditTools;
        if (!editTools.IsEnabled)
        {
            return;
        }
        Color cursorColor = editTools.SystemCursorColor;
        if (cursorColor.A == 0)
        {
            return;
        }
        Camera3D camera = TargetView.Camera;
        bool isOrbiting = camera.IsOrbiting;
        if (!isOrbiting)
        {
            return;
        }
        EditToolRenderer.EditToolData data = new EditToolRenderer.EditToolData();
        editToolData = data;
        data.CursorColor = cursorColor;
        data.ReferencePoint = camera.OperationParameter.ReferencePoint;
    }

    /// <summary>
    /// Builds the snap overlay request: angle guide lines clipped to the edit area, marker points,
    /// a marker scale and the world plane. It stays null when edit tools are disabled, the cursor
    /// color is transparent or the snap result is not 3D.
    /// </summary>
    private void UpdateSnapDrawRequest(SnapResult snap)
    {
        snapDrawRequest = null;
        CommandManager commandManager = TargetView.CommandManager;
        CommandSupport support = commandManager.GetSupport<CommandSupport>();
        EditTools editTools = TargetView.EnabledEditTools;
        if (!editTools.IsEnabled)
        {
            return;
        }
        Color cursorColor = editTools.SystemCursorColor;
        if (cursorColor.A == 0)
        {
            return;
        }
        SnapResult3D snap3D = snap as SnapResult3D;
        if (snap3D == null)
        {
            return;
        }
        Direct3DSceneRenderer.DrawRequest request = new Direct3DSceneRenderer.DrawRequest();
        snapDrawRequest = request;
        Line2D[] lines = null;
        // With angle snapping, one ray follows RestrictAngle unless the system restricts. When it
        // restricts, one line per configured snap angle is used. Lines that miss the edit area are
        // dropped, and lines remain null if none survive.
        if (support.SnapsToAngle)
        {
            Rect2D editArea = (Rect2D)TargetView.EditArea;
            Vector2 basePosition = (Vector2)snap.BasePosition;
            if (!support.SystemRestricts)
            {
                double restrictAngle = snap3D.RestrictAngle;
                Vector2 direction = Vector2.PolarVector(1d, restrictAngle);
                InfiniteLine2D line = new InfiniteLine2D(basePosition, direction, false, true);
                if (line.ClipWith(editArea))
                {
                    lines = new Line2D[1];
                    lines[0] = new Line2D(line.Origin, line.Vector);
                }
            }
            else
            {
                List<Line2D> lineList = null;
                foreach (double angle in support.SnapAngles)
                {
                    Vector2 direction = Vector2.PolarVector(1d, angle);
                    InfiniteLine2D line = new InfiniteLine2D(basePosition, direction, true, true);
                    if (line.ClipWith(editArea))
                    {
                        if (lineList == null)
                        {
                            lineList = new List<Line2D>();
                        }
                        lineList.Add(new Line2D(line.Origin, line.Vector));
                    }
                }
                if (lineList != null)
                {
                    lines = lineList.ToArray();
                }
            }
        }

        // Marker size, in the units the markers are drawn in.
        double scale;
        InputTarget inputTarget = snap.InputTarget;
        if (inputTarget == InputTarget.Screen || inputTarget == InputTarget.ScreenPlane)
        {
            // For screen input, the scale is the X length that a 100-pixel horizontal device
            // vector has after transforming to screen space.
            Vector2 pixelVector = new Vector2(100d, 0d);
            pixelVector.TransformVector(TargetView.DeviceToScreenMatrix);
            scale = pixelVector.X;
        }
        else
        {
            // Otherwise, the scale is a quarter of the home area's largest extent. Example: a
            // 400×200×100 area gives 100, or 50 when the snap type has none of the bits in mask
            // 1015 set.
            HomeArea homeArea = TargetView.EnabledHomeArea;
            double size = homeArea.Rect.Size.X;
            size = Math.Max(homeArea.Rect.Size.Y, size);
            size = Math.Max(homeArea.Rect.Size.Z, size);
            scale = size / 4d;
            if (((int)snap.Type & 1015) == 0)
            {
                scale /= 2d;
            }
        }

        // Stays null when the snap has no plane matrix.
        Matrix4? worldMatrix = null;
        MatrixPair4? planeMatrix = snap.PlaneMatrix;
        if (planeMatrix.HasValue)
        {
            worldMatrix = snap.PlaneMatrix.Value.LocalToWorld;
        }
        request.ArgbColor = ColorType.ToArgb(editTools.SystemCursorColor);
        request.WorldMatrix = worldMatrix;
        request.Lines = lines;
        request.Image = ControlTarget.SnapMarkerBitmap;
        request.TransformMatrix = snap.SnapPositionsMatrix;
        // Copies the positions so that later changes to the snap result do not reach the render
        // thread.
        request.Points = snap.SnapPositions != null ? (Vector3[])snap.SnapPositions.Clone() : null;
        request.Scale = scale;
        request.Translation = snap.SystemPosition;
    }

    /// <summary>
    /// Captures everything RenderScene needs from the view while on the caller's thread. Snapshot
    /// objects are replaced under the spin lock that RenderScene holds while cloning them. The
    /// background color and world matrix are plain field writes.
    /// </summary>
    private void UpdateRenderState(bool includesSnap, SnapResult snap)
    {
        if (drawsBackground)
        {
            backgroundColor = 0u;
            Background background = TargetView.EnabledBackground;
            if (background.IsVisible)
            {
                backgroundColor = ColorType.ToArgb(background.Color);
            }
            // When drawsBackground is false, backgroundColor keeps its last value, which starts as
            // 0, and the sheet and home area snapshots are never filled.
            LockUtility.Lock(ref snapshotLock, () =>
            {
                UpdateSheetParams();
                UpdateHomeAreaParams();
            });
        }
        if (drawsEditTools)
        {
            LockUtility.Lock(ref snapshotLock, UpdateEditToolData);
        }
        // Only PrepareRender(SnapResult) passes includesSnap; the other paths keep the previous
        // grid and snap snapshots.
        if (drawsSnap && includesSnap)
        {
            LockUtility.Lock(ref snapshotLock, () =>
            {
                UpdateGridState(snap);
                UpdateSnapDrawRequest(snap);
            });
        }
        worldRenderMatrix = TargetView.WorldRenderMatrix;
    }

    /// <summary>
    /// Only marks the grid for rebuild; the next snapshot that includes the snap passes the flag
    /// on.
    /// </summary>
    internal void RequestRedraw()
    {
        needsGridRebuild = true;
    }

    /// <summary>
    /// Runs on the render thread inside a BeginDraw session. It clones each snapshot under the spin
    /// lock, so the UI side can replace them during drawing. It then clears color and depth and
    /// draws sheet, home area, grid, edit tool and snap overlay in that order; later layers land on
    /// top of earlier ones.
    /// </summary>
    private void RenderScene()
    {
        SheetRendererDirect3D9.RenderParams sheet = null;
        WireframeBoxRenderer.RenderParameters homeArea = null;
        GraduationRenderer.GridLayoutState grid = null;
        EditToolRenderer.EditToolData editTool = null;
        Direct3DSceneRenderer.DrawRequest snap = null;
        Direct3DRenderContext context = RenderContext;
        Device device = context.ActiveDevice;
        LockUtility.Lock(ref snapshotLock, () =>
        {
            if (sheetParams != null)
            {
                sheet = sheetParams.Clone();
            }
            if (homeAreaParams != null)
            {
                homeArea = homeAreaParams.Clone();
            }
            if (gridState != null)
            {
                grid = gridState.Clone();
            }
            if (editToolData != null)
            {
                editTool = editToolData.Clone();
            }
            if (snapDrawRequest != null)
            {
                snap = snapDrawRequest.Clone();
            }
        });
        // A null rectangle array passed to Clear clears the whole render target.
        D3DRect[] clearRects = null;
        device.Clear(clearRects, ClearFlags.Target | ClearFlags.ZBuffer, backgroundColor, 1f, 0u);
        // Each renderer is created the first time it is needed and released in
        // DisposeDeviceResources; a later draw creates it again.
        if (sheet != null)
        {
            if (sheetRenderer == null)
            {
                sheetRenderer = new SheetRendererDirect3D9();
            }
            sheetRenderer.Render(context, sheet, worldRenderMatrix);
        }
        if (homeArea != null)
        {
            if (homeAreaRenderer == null)
            {
                homeAreaRenderer = new WireframeBoxRenderer();
            }
            homeAreaRenderer.Draw(context, homeArea, worldRenderMatrix);
        }
        if (grid != null)
        {
            if (gridRenderer == null)
            {
                gridRenderer = new GraduationRenderer();
            }
            gridRenderer.Draw(context, grid, worldRenderMatrix);
        }
        if (editTool != null)
        {
            if (editToolRenderer == null)
            {
                editToolRenderer = new EditToolRenderer();
            }
            editToolRenderer.Draw(context, editTool, worldRenderMatrix);
        }
        if (snap != null)
        {
            if (snapRenderer == null)
            {
                snapRenderer = new Direct3DSceneRenderer();
            }
            snapRenderer.Draw(context, snap, worldRenderMatrix);
        }
    }

    /// <summary>
    /// Render thread loop. WaitAny returns the lowest signalled index, so cancellation wins over an
    /// interrupt, and an interrupt wins over a draw request.
    /// </summary>
    private void RenderThreadProc()
    {
        CancellationToken token = cancellation.Token;
        WaitHandle cancelHandle = token.WaitHandle;
        WaitHandle[] handles = new WaitHandle[3];
        handles[0] = cancelHandle;
        handles[1] = interruptEvent;
        handles[2] = drawEvent;
        while (true)
        {
            // An interrupt is consumed here because the event is auto-reset. Setting idleEvent
            // then releases InterruptRenderThread, which waits for exactly this.
            int index = WaitHandle.WaitAny(handles);
            if (index == 0)
            {
                idleEvent.Set();
                return;
            }
            if (index == 1)
            {
                idleEvent.Set();
                continue;
            }
            // Stops the thread once the application object is gone or its dispatcher has begun
            // shutting down, because uploads are posted to that dispatcher.
            if (Application.Current == null)
            {
                return;
            }
            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher.HasShutdownStarted)
            {
                return;
            }
            RenderFragments();
        }
    }

    /// <summary>
    /// Idempotent. Each start creates a fresh set of wait handles, which DisposeThreadObjects
    /// disposes.
    /// </summary>
    private void StartRenderThread()
    {
        if (renderThread != null)
        {
            return;
        }
        cancellation = new CancellationTokenSource();
        drawEvent = new AutoResetEvent(false);
        interruptEvent = new AutoResetEvent(false);
        idleEvent = new ManualResetEventSlim();
        renderThread = new Thread(new ThreadStart(RenderThreadProc));
        // Background, so the render thread does not keep the process alive.
        renderThread.IsBackground = true;
        renderThread.Start();
    }

    /// <summary>
    /// Must run only after the thread has stopped, since the thread waits on these handles.
    /// </summary>
    private void DisposeThreadObjects()
    {
        if (renderThread == null)
        {
            return;
        }
        cancellation.Dispose();
        drawEvent.Dispose();
        interruptEvent.Dispose();
        idleEvent.Dispose();
        cancellation = null;
        drawEvent = null;
        interruptEvent = null;
        idleEvent = null;
        renderThread = null;
    }

    /// <summary>
    /// Probes the device and, if it is ready, wakes the render thread. lock(this) is re-entrant, so
    /// callers that already hold it can call this method. drawEvent exists only after
    /// StartRenderThread.
    /// </summary>
    private void CheckDevice()
    {
        lock (this)
        {
            Direct3DRenderContext context = RenderContext;
            try
            {
                context.IsDeviceReady();
            }
            catch (Direct3DException ex)
            {
                // Stops the render thread's pass and drops all queued work before device resources
                // are released.
                ResetRenderState();
                switch ((int)ex.ErrorCode)
                {
                    // For a lost device, resources are only released and no reset is attempted;
                    // the probe below then usually fails, and no draw is signalled.
                    case DeviceLostError:
                        context.NotifyDeviceLost();
                        ControlTarget.ReleaseDeviceResources();
                        break;
                    // For a device that needs a reset, resources are released, the device is reset
                    // and a full render update is requested; failures here are swallowed.
                    case DeviceNotResetError:
                        try
                        {
                            ControlTarget.ReleaseDeviceResources();
                            context.ResetDevice();
                            TargetControl.UpdateRender(UpdateRenderContent.All);
                        }
                        catch
                        {
                        }
                        break;
                    // For any other error, a full lose-and-reset is tried and then the thread
                    // sleeps 500 ms before the device is probed again.
                    default:
                        try
                        {
                            context.NotifyDeviceLost();
                            ControlTarget.ReleaseDeviceResources();
                            context.ResetDevice();
                        }
                        catch
                        {
                        }
                        Thread.Sleep(500);
                        break;
                }
                // The device is probed again after recovery; if it is still not ready, no draw is
                // signalled.
                try
                {
                    context.IsDeviceReady();
                }
                catch
                {
                    return;
                }
            }
        }
        drawEvent.Set();
    }

    /// <summary>
    /// Asks the render thread to stop its current pass. A pending draw signal is cleared first, so
    /// the thread idles instead of starting another pass. With waits, it spins until the thread
    /// reports idle or has exited.
    /// </summary>
    private void InterruptRenderThread(bool waits)
    {
        if (renderThread == null)
        {
            return;
        }
        // Join(0) is true when the thread has already ended; there is then nothing to interrupt.
        if (renderThread.Join(0))
        {
            return;
        }
        drawEvent.Reset();
        idleEvent.Reset();
        interruptEvent.Set();
        if (!waits)
        {
            return;
        }
        while (!renderThread.Join(0))
        {
            if (idleEvent.Wait(0))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Starts the thread if needed, snapshots the scene including the snap overlay and forces a
    /// full redraw; nothing is signalled until RenderIfDirty or a flush runs.
    /// </summary>
    public void ApplySnapResult(SnapResult snap)
    {
        StartRenderThread();
        lock (this)
        {
            needsFullRedraw = true;
            PrepareRender(snap);
        }
        // Cleared so that the next RenderIfDirty signals the render thread.
        fragmentsPending = false;
    }

    /// <summary>
    /// Signals a render only when no fragment flush is outstanding; otherwise the flush does the
    /// signalling.
    /// </summary>
    public void RenderIfDirty()
    {
        if (fragmentsPending)
        {
            return;
        }
        lock (this)
        {
            CheckDevice();
        }
    }

    /// <summary>
    /// Stops the current pass and waits for it, then discards all queued fragments and the draw
    /// request, cancels the queued draw step and aborts any queued upload. It does nothing when the
    /// render thread was never started.
    /// </summary>
    public void ResetRenderState()
    {
        if (!IsRenderThreadRunning)
        {
            return;
        }
        InterruptRenderThread(true);
        lock (this)
        {
            pendingFragments.Clear();
            renderFragments.Clear();
            blocks = null;
            contextBlock = null;
            lightweight = false;
            filter = null;
            operations = null;
            elementsDrawer = null;
            AbortDrawElements();
            drawRequested = needsFullRedraw = false;
        }
        AbortUpload();
    }

    /// <summary>
    /// Queues a fragment, then either flushes it at once or schedules a flush. An immediate flush
    /// happens only when the 60 ms checker triggers, which limits how often fragments reach the
    /// render thread.
    /// </summary>
    public void AddDrawFragment(ElementDrawFragmentDirect3D9 fragment)
    {
        pendingFragments.Add(fragment);
        fragmentsPending = true;
        if (fragmentTimer == null)
        {
            fragmentTimer = new IntervalTimeChecker(DrawIntervalMilliseconds);
        }
        // The queued upload is aborted before an immediate flush, since the new pass will queue a
        // fresh one.
        if (fragmentTimer.Triggers())
        {
            AbortUpload();
            FlushFragments();
        }
        else
        {
            ScheduleFlush();
        }
    }

    /// <summary>
    /// Clears the queued marker first, so that later AddDrawFragment calls can schedule another
    /// flush. It then hands pending fragments to the render thread and signals it.
    /// </summary>
    private void FlushFragments()
    {
        flushOperation = null;
        StartRenderThread();
        lock (this)
        {
            if (pendingFragments.Count != 0)
            {
                pendingFragments.MoveTo(renderFragments);
                PrepareRender();
                CheckDevice();
            }
        }
    }

    /// <summary>
    /// At most one flush is queued at a time, at Normal priority.
    /// </summary>
    private void ScheduleFlush()
    {
        if (flushOperation != null)
        {
            return;
        }
        flushOperation = DispatcherExtensions.BeginInvoke(Application.Current.Dispatcher, new Action(FlushFragments), DispatcherPriority.Normal);
    }

    private void AbortFlush()
    {
        if (flushOperation == null)
        {
            return;
        }
        flushOperation.Abort();
        flushOperation = null;
    }

    /// <summary>
    /// Adds a fragment without scheduling anything; it is picked up by the next FlushFragments or
    /// CompleteDraw.
    /// </summary>
    public void EnqueueDrawFragment(ElementDrawFragmentDirect3D9 fragment)
    {
        pendingFragments.Add(fragment);
    }

    /// <summary>
    /// Sets up the elements drawer for the current request; it returns false when the dirty bounds
    /// cover no screen pixels. A new request (drawRequested) folds the not-yet-rendered bounds into
    /// pendingBounds, discards fragments from the old drawer and refreshes the snapshot without the
    /// snap overlay.
    /// </summary>
    private bool PrepareElementsDrawer()
    {
        StartRenderThread();
        Rect3D? clipRect = null;
        lock (this)
        {
            if (drawRequested)
            {
                // Data flows from renderBounds into pendingBounds, so the area the render thread
                // had yet to repaint is drawn again by the new drawer.
                renderBounds.MergeFrom(pendingBounds);
                renderFragments.Clear();
                elementsDrawer = null;
                PrepareRender();
            }
            if (elementsDrawer == null)
            {
                Int32Rect[] rects = pendingBounds.ComputeRects(TargetView.SectionRenderMatrix, TargetView.Camera.IsPerspective, (int)TargetView.DeviceSize.X, (int)TargetView.DeviceSize.Y);
                // An empty array means no bounds reach the screen. A null array (everything, or no
                // rects) lets drawing proceed.
                if (rects != null && rects.Length == 0)
                {
                    return false;
                }
                // Null when the tracker covers everything, which leaves the drawer unclipped.
                clipRect = pendingBounds.UnionBounds;
            }
        }
        // A drawer kept from a suspended step is reused, so its installments continue where they
        // stopped.
        if (elementsDrawer != null)
        {
            return true;
        }
        // The callback reads contextBlock when it is invoked, falling back to the block being
        // drawn.
        ElementsDrawer.GetContextCallback getContext = block => ControlTarget.GetElementDrawContext(ElementDrawMethod.Deferred, contextBlock ?? block);
        elementsDrawer = TargetView.CreateElementsDrawer();
        elementsDrawer.GetContext = getContext;
        elementsDrawer.ClipRect = clipRect;
        // Makes the drawer return Suspended after about one 60 ms slice, so each dispatcher step
        // stays short.
        elementsDrawer.InstallmentTime = DrawIntervalMilliseconds;
        elementsDrawer.Blocks = blocks;
        elementsDrawer.EnablesSelection = enablesSelection;
        elementsDrawer.Operations = operations;
        if (ControlTarget.EnablesLightweightDraw && lightweight)
        {
            elementsDrawer.BaseCondition = ElementDrawCondition3D.Lightweight;
        }
        if (filter.HasValue)
        {
            elementsDrawer.Filter = filter.Value;
        }
        return true;
    }

    /// <summary>
    /// Runs after every drawer step. It hands the collected bounds and fragments to the render
    /// thread and signals it, or clears renderBounds when there is nothing to render. Only a
    /// completed draw clears the request state; a suspended one keeps the drawer for the next step.
    /// </summary>
    private void CompleteDraw(bool completed)
    {
        lock (this)
        {
            // The first step of a new request forces a full scene redraw behind its fragments.
            if (drawRequested)
            {
                drawRequested = false;
                needsFullRedraw = true;
            }
            // Replaces renderBounds with the pending bounds; pendingBounds itself is kept until
            // the draw completes.
            pendingBounds.CopyStateTo(renderBounds);
            pendingFragments.MoveTo(renderFragments);
            if (needsFullRedraw || renderFragments.Count != 0)
            {
                CheckDevice();
            }
            else
            {
                renderBounds.Reset();
            }
            if (completed)
            {
                pendingBounds.Reset();
                blocks = null;
                contextBlock = null;
                lightweight = false;
                filter = null;
                enablesSelection = false;
                operations = null;
                elementsDrawer = null;
            }
        }
    }

    private void DrawElementsStep()
    {
        drawOperation = null;
        if (TargetControl == null)
        {
            return;
        }
        // Completed is the default, so a request whose bounds miss the screen still clears its
        // state in CompleteDraw.
        ElementsDrawerResult result = ElementsDrawerResult.Completed;
        if (PrepareElementsDrawer())
        {
            result = elementsDrawer.Draw();
        }
        CompleteDraw(result == ElementsDrawerResult.Completed);
        // A suspended drawer is resumed at Background priority, which lets input and layout run
        // between installments.
        if (result == ElementsDrawerResult.Suspended)
        {
            ScheduleDrawElements(false);
        }
    }

    /// <summary>
    /// At most one draw step is queued. Urgent steps use Send priority, and resumed ones use
    /// Background.
    /// </summary>
    private void ScheduleDrawElements(bool urgent)
    {
        if (drawOperation != null)
        {
            return;
        }
        drawOperation = DispatcherExtensions.BeginInvoke(Application.Current.Dispatcher, new Action(DrawElementsStep), urgent ? DispatcherPriority.Send : DispatcherPriority.Background);
    }

    /// <summary>
    /// Records a draw request that replaces earlier parameters and adds its bounds to the pending
    /// set; null rects mark the whole area dirty. Nothing happens without a device.
    /// </summary>
    public void RequestBlockArrayDraw(bool enablesSelection, Rect3D[] rects, ElementBlock[] blocks, ElementBlock contextBlock, bool lightweight, ElementIteratorFilter? filter, params ElementOperation[] operations)
    {
        if (!ControlTarget.RenderContext.HasDevice)
        {
            return;
        }
        // Once the tracker covers everything, further rects are ignored until it is reset.
        pendingBounds.TryAddRects(rects);
        drawRequested = true;
        this.enablesSelection = enablesSelection;
        this.blocks = blocks;
        this.contextBlock = contextBlock;
        this.lightweight = lightweight;
        this.filter = filter;
        this.operations = operations;
        ScheduleDrawElements(true);
    }

    /// <summary>
    /// Wraps the single block into a one-element array and forwards the request.
    /// </summary>
    public void RequestSingleBlockDraw(bool enablesSelection, Rect3D[] rects, ElementBlock block, ElementBlock contextBlock, bool lightweight, ElementIteratorFilter filter, params ElementOperation[] operations)
    {
        ElementBlock[] blockArray = new ElementBlock[1];
        blockArray[0] = block;
        RequestBlockArrayDraw(enablesSelection, rects, blockArray, contextBlock, lightweight, new ElementIteratorFilter?(filter), operations);
    }

    /// <summary>
    /// Cancels a queued draw step; a running drawer is not affected.
    /// </summary>
    public void AbortDrawElements()
    {
        if (drawOperation == null)
        {
            return;
        }
        drawOperation.Abort();
        drawOperation = null;
    }

    /// <summary>
    /// Render thread pass. Under lock(this) it takes the dirty rectangles and the queued fragments.
    /// It then draws the scene (on a full redraw) and the fragments in timed sessions under
    /// surfaceLock, queuing an upload after each session that drew something.
    /// </summary>
    private void RenderFragments()
    {
        if (FragmentContext == null)
        {
            return;
        }
        if (renderTimer == null)
        {
            renderTimer = new IntervalTimeChecker(DrawIntervalMilliseconds);
        }
        // The 60 ms slice is measured from the start of this pass.
        renderTimer.Reset();
        bool redrawAll = false;
        ElementFragmentBuffer fragments = null;
        if (IsInterrupted)
        {
            return;
        }
        lock (this)
        {
            // A full redraw recomputes the dirty rectangles from renderBounds rather than reusing
            // the previous pass's.
            if (needsFullRedraw)
            {
                needsFullRedraw = false;
                redrawAll = true;
                dirtyRects = null;
            }
            if (dirtyRects == null)
            {
                dirtyRects = renderBounds.ComputeRects(FragmentContext.SectionRenderMatrix, FragmentContext.IsPerspective, FragmentContext.DevicePixelWidth, FragmentContext.DevicePixelHeight);
            }
            // An empty list means nothing on screen is dirty; queued fragments stay in
            // renderFragments for a later pass.
            if (dirtyRects != null && dirtyRects.Length == 0)
            {
                return;
            }
            // Moves the fragments into a local buffer, so the UI side can keep adding to
            // renderFragments while this pass draws.
            if (renderFragments.Count != 0)
            {
                fragments = new ElementFragmentBuffer();
                renderFragments.MoveTo(fragments);
            }
        }

        bool interrupted = false;
        bool rendered = false;
        bool stopped = false;
        if (fragments != null)
        {
            int index = 0;
            // Each outer iteration is one BeginDraw/EndDraw session that ends when the slice timer
            // triggers. Uploading between sessions shows progress about every 60 ms. Interrupts
            // are checked only at those slice boundaries.
            while (index < fragments.Count)
            {
                if (rendered)
                {
                    RequestUpload(dirtyRects);
                    rendered = false;
                }
                lock (surfaceLock)
                {
                    // A surface that cannot be drawn to ends the pass.
                    if (!FragmentContext.BeginDraw(CurrentSurface))
                    {
                        stopped = true;
                    }
                    else
                    {
                        try
                        {
                            // On a full redraw, the cleared scene is drawn first, in the same
                            // session as the first fragments, so the fragments land on top of it.
                            if (redrawAll)
                            {
                                redrawAll = false;
                                RenderScene();
                                rendered = true;
                            }
                            while (index < fragments.Count)
                            {
                                ElementDrawFragmentDirect3D9 fragment = fragments[index++];
                                fragment.DrawTo(FragmentContext);
                                rendered = true;
                                if (renderTimer.Triggers())
                                {
                                    if (IsInterrupted)
                                    {
                                        interrupted = true;
                                        stopped = true;
                                    }
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            FragmentContext.EndDraw();
                        }
                    }
                }
                if (stopped)
                {
                    break;
                }
            }
        }

        // A full redraw with no fragments gets its own session for the scene.
        if (!stopped && redrawAll)
        {
            lock (surfaceLock)
            {
                if (FragmentContext.BeginDraw(CurrentSurface))
                {
                    try
                    {
                        redrawAll = false;
                        RenderScene();
                        rendered = true;
                    }
                    finally
                    {
                        FragmentContext.EndDraw();
                    }
                }
            }
        }

        if (rendered)
        {
            RequestUpload(dirtyRects);
        }
        if (fragments != null)
        {
            fragments.Clear();
        }
        // On an interrupt, renderBounds is kept so the next pass repaints the area; undrawn
        // fragments in the local buffer were cleared above.
        if (interrupted)
        {
            return;
        }
        // renderBounds is kept when another full redraw was requested during this pass.
        lock (this)
        {
            if (!needsFullRedraw)
            {
                renderBounds.Reset();
            }
        }
    }

    /// <summary>
    /// Lazily creates and caches a context; ReleaseDrawing clears the cache.
    /// </summary>
    public ElementDrawContextDirect3D9 GetOrCreateDrawContext()
    {
        if (drawContext == null)
        {
            drawContext = new SecondaryElementDrawer(ControlTarget, this);
        }
        return drawContext;
    }

    /// <summary>
    /// Shares the drawContext field with GetOrCreateDrawContext, so whichever call runs first
    /// decides the type returned until ReleaseDrawing clears it.
    /// </summary>
    public ElementDrawContextDirect3D9 CreateAlternateDrawContext()
    {
        if (drawContext == null)
        {
            drawContext = new PrimaryElementDrawer(ControlTarget, this);
        }
        return drawContext;
    }

    /// <summary>
    /// Uploads the whole current surface again (null rectangles) whenever the image's front buffer
    /// availability changes.
    /// </summary>
    private void image_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        D3DImage image = (D3DImage)sender;
        RenderSurface current = CurrentSurface;
        if (current == null)
        {
            return;
        }
        current.UploadToImage(image, null);
    }

    /// <summary>
    /// Binds the drawing and a new surface of the given size. It runs only while no drawing is
    /// bound and does nothing without a device.
    /// </summary>
    public void InitializeDrawing(DrawingGroup drawing, int width, int height)
    {
        if (Drawing != null)
        {
            return;
        }
        // A surface left from before is disposed before a new one is registered.
        if (surface != null)
        {
            surface.Dispose();
            surface = null;
        }
        Direct3DRenderContext context = RenderContext;
        if (!context.HasDevice)
        {
            return;
        }
        surface = context.RegisterListener((uint)width, (uint)height, !drawsBackground);
        // The D3DImage is created, and the handler attached, only when the drawing has no
        // children. Later code reads the image from Children[0].
        if (drawing.Children.Count == 0)
        {
            D3DImage image = new D3DImage(96d, 96d);
            Rect imageRect = new Rect(0d, 0d, 0d, 0d);
            ImageDrawing imageDrawing = new ImageDrawing(image, imageRect);
            image.IsFrontBufferAvailableChanged += image_IsFrontBufferAvailableChanged;
            drawing.Children.Add(imageDrawing);
        }
        Drawing = drawing;
    }

    /// <summary>
    /// Unbinds the drawing and draw context and unregisters the surface from the render context.
    /// </summary>
    public void ReleaseDrawing()
    {
        Drawing = null;
        drawContext = null;
        if (surface == null)
        {
            return;
        }
        Direct3DRenderContext context = RenderContext;
        context.UnregisterListener(surface);
        surface = null;
    }

    /// <summary>
    /// Restores full opacity unless HideDrawing asked to skip this one call.
    /// </summary>
    public void RestoreOpacity()
    {
        if (suppressNextRestore)
        {
            suppressNextRestore = false;
            return;
        }
        if (Drawing == null)
        {
            return;
        }
        if (Drawing.Opacity != 1d)
        {
            Drawing.Opacity = 1d;
        }
    }

    /// <summary>
    /// Hides the drawing unless the view still has a control, or force is given.
    /// </summary>
    public void HideDrawing(bool force)
    {
        if (!force && ControlTarget != null && ControlTarget.View.Control != null)
        {
            return;
        }
        if (Drawing != null && Drawing.Opacity != 0d)
        {
            Drawing.Opacity = 0d;
        }
        // If an upload is queued, its RestoreOpacity call is skipped, so the drawing stays hidden
        // after that upload runs.
        suppressNextRestore = IsUploadPending;
    }

    /// <summary>
    /// Points the fragment context at the view and refreshes the scene snapshot; the overloads
    /// choose whether the snap overlay is included.
    /// </summary>
    private void PrepareRender(bool includesSnap, SnapResult snap)
    {
        FragmentContext.SetView(TargetView);
        UpdateRenderState(includesSnap, snap);
    }

    private void PrepareRender(SnapResult snap)
    {
        PrepareRender(true, snap);
    }

    private void PrepareRender()
    {
        PrepareRender(false, null);
    }

    /// <summary>
    /// Drops queued work, cancels the loop and waits up to 5 seconds before aborting the thread.
    /// The thread reference itself stays until DisposeThreadObjects.
    /// </summary>
    public void StopRenderThread()
    {
        if (renderThread == null)
        {
            return;
        }
        ResetRenderState();
        cancellation.Cancel();
        if (!renderThread.Join(5000))
        {
            renderThread.Abort();
            renderThread.Join();
        }
    }

    /// <summary>
    /// Releases the scene renderers, which RenderScene recreates on demand, and detaches the back
    /// buffer from the D3DImage; failures from SetBackBuffer are ignored.
    /// </summary>
    internal void DisposeDeviceResources()
    {
        if (sheetRenderer != null)
        {
            sheetRenderer.Dispose();
            sheetRenderer = null;
        }
        if (homeAreaRenderer != null)
        {
            homeAreaRenderer.Dispose();
            homeAreaRenderer = null;
        }
        if (gridRenderer != null)
        {
            gridRenderer.Dispose();
            gridRenderer = null;
        }
        if (editToolRenderer != null)
        {
            editToolRenderer.Dispose();
            editToolRenderer = null;
        }
        if (snapRenderer != null)
        {
            snapRenderer.Dispose();
            snapRenderer = null;
        }
        // In Dispose, ReleaseDrawing has already cleared Drawing, so only the renderers are
        // released on that path.
        if (Drawing == null)
        {
            return;
        }
        ImageDrawing imageDrawing = (ImageDrawing)Drawing.Children[0];
        D3DImage image = (D3DImage)imageDrawing.ImageSource;
        // SetBackBuffer requires the image to be locked; Unlock runs even if detaching fails.
        image.Lock();
        try
        {
            try
            {
                image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            }
            catch
            {
            }
        }
        finally
        {
            image.Unlock();
        }
    }

    /// <summary>
    /// Dispose order: unbind the drawing, cancel queued dispatcher work, stop the thread, then
    /// dispose what that thread uses, namely the fragment context, renderers and wait handles.
    /// </summary>
    private void Dispose(bool disposing)
    {
        ReleaseDrawing();
        AbortDrawElements();
        AbortFlush();
        if (renderThread != null)
        {
            StopRenderThread();
        }
        if (fragmentContext != null)
        {
            fragmentContext.Dispose();
            fragmentContext = null;
        }
        DisposeDeviceResources();
        DisposeThreadObjects();
    }

    public void DisposeRenderer()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void IDisposable.Dispose()
    {
        DisposeRenderer();
    }

    /// <summary>
    /// Keeps a set of dirty 3D boxes, their union and a flag for "everything is dirty", and
    /// converts them into clipped pixel rectangles, caching the result per matrix.
    /// </summary>
    private sealed class ElementBoundsTracker
    {
        /// <summary>
        /// Above this count, AddRects folds the list down to 10 entries.
        /// </summary>
        private const int MaxRectCount = 100;
        /// <summary>
        /// Means the whole area is dirty; individual rects are then neither kept nor accepted.
        /// </summary>
        private bool coversAll;
        private Rect3D bounds;
        private bool cacheValid;
        private Int32Rect[] cachedRects;
        private Matrix4 cachedMatrix;
        private readonly List<Rect3D> rects = new List<Rect3D>();

        public ElementBoundsTracker()
        {
            Reset();
        }

        /// <summary>
        /// True both when everything is dirty and when nothing is; ComputeRects and UnionBounds
        /// then return null.
        /// </summary>
        public bool HasNoRects
        {
            get
            {
                if (coversAll)
                {
                    return true;
                }
                return rects.Count == 0;
            }
        }

        /// <summary>
        /// Projects one box to a pixel rectangle. An unprojectable box gives Empty. An IsMaxValue
        /// bound gives null, which makes ComputeRects return null for the whole set.
        /// </summary>
        private Int32Rect? ComputeScreenRect(Rect3D rect, Matrix4 matrix, bool isPerspective, int width, int height)
        {
            Rect2D? renderBounds = View3D.GetRenderBounds(rect, matrix, isPerspective);
            if (!renderBounds.HasValue)
            {
                return Int32Rect.Empty;
            }
            Rect2D value = renderBounds.Value;
            if (value.IsMaxValue)
            {
                return null;
            }
            Rect2D screenBounds = renderBounds.Value;
            // Maps normalized coordinates in -1..1 to pixels, with Y flipped. Example: width 200
            // and Left -0.5 give 50; height 100 and Top 0.5 give 25.
            double left = width * (screenBounds.Left / 2d + 0.5);
            double right = width * (screenBounds.Right / 2d + 0.5);
            double top = height * (-screenBounds.Top / 2d + 0.5);
            double bottom = height * (-screenBounds.Bottom / 2d + 0.5);
            // Pads by one pixel on every side and then clamps to the surface; in the example x1
            // becomes 49 and y1 becomes 24.
            int x1 = (int)Math.Floor(left) - 1;
            int x2 = (int)Math.Ceiling(right) + 1;
            int y1 = (int)Math.Floor(top) - 1;
            int y2 = (int)Math.Ceiling(bottom) + 1;
            if (x1 < 0)
            {
                x1 = 0;
            }
            if (y1 < 0)
            {
                y1 = 0;
            }
            if (x2 > width)
            {
                x2 = width;
            }
            if (y2 > height)
            {
                y2 = height;
            }
            // A rectangle that collapses after clamping counts as off-screen and is filtered out
            // later.
            if (x2 <= x1 || y2 <= y1)
            {
                return Int32Rect.Empty;
            }
            return new Int32Rect(x1, y1, x2 - x1, y2 - y1);
        }

        /// <summary>
        /// Returns null for everything or for no rects, an empty array when no box reaches the
        /// screen, and otherwise the non-empty rectangles.
        /// </summary>
        public Int32Rect[] ComputeRects(Matrix4 matrix, bool isPerspective, int width, int height)
        {
            if (HasNoRects)
            {
                return null;
            }
            // Cache key: the result is recomputed only when any of the 16 matrix elements differ
            // from the last call, or after InvalidateCache.
            bool matrixChanged =
                matrix.M11 != cachedMatrix.M11 || matrix.M12 != cachedMatrix.M12 || matrix.M13 != cachedMatrix.M13 || matrix.M14 != cachedMatrix.M14 ||
                matrix.M21 != cachedMatrix.M21 || matrix.M22 != cachedMatrix.M22 || matrix.M23 != cachedMatrix.M23 || matrix.M24 != cachedMatrix.M24 ||
                matrix.M31 != cachedMatrix.M31 || matrix.M32 != cachedMatrix.M32 || matrix.M33 != cachedMatrix.M33 || matrix.M34 != cachedMatrix.M34 ||
                matrix.M41 != cachedMatrix.M41 || matrix.M42 != cachedMatrix.M42 || matrix.M43 != cachedMatrix.M43 || matrix.M44 != cachedMatrix.M44;
            cachedMatrix = matrix;
            if (matrixChanged || !cacheValid)
            {
                cacheValid = true;
                Int32Rect?[] screenRects = rects.Select(rect => ComputeScreenRect(rect, matrix, isPerspective, width, height)).ToArray();
                // A single unbounded box turns the whole result into null.
                if (screenRects.Contains(null))
                {
                    cachedRects = null;
                }
                else
                {
                    cachedRects = screenRects.Select(rect => rect.Value).Where(rect => !rect.IsEmpty).ToArray();
                }
            }
            return cachedRects;
        }

        /// <summary>
        /// Null when everything is dirty or nothing is.
        /// </summary>
        public Rect3D? UnionBounds
        {
            get
            {
                if (HasNoRects)
                {
                    return null;
                }
                return bounds;
            }
        }

        private void InvalidateCache()
        {
            cacheValid = false;
            cachedRects = null;
        }

        public void Reset()
        {
            coversAll = false;
            rects.Clear();
            bounds = Rect3D.Empty;
            InvalidateCache();
        }

        /// <summary>
        /// Drops individual rects, because full coverage supersedes them.
        /// </summary>
        private void MarkAll()
        {
            Reset();
            coversAll = true;
        }

        /// <summary>
        /// On overflow, rects[0] absorbs rects[10] onward and rects 1 to 9 are kept. Example: 105
        /// rects leave 10, with the first uniting 96 boxes.
        /// </summary>
        private void AddRects(IList<Rect3D> newRects)
        {
            rects.AddRange(newRects);
            if (rects.Count <= MaxRectCount)
            {
                return;
            }
            IEnumerable<Rect3D> overflow = rects.Skip(10);
            Rect3D united = overflow.Aggregate(rects[0], (result, rect) => Rect3D.Unite(result, rect));
            rects.RemoveRange(10, rects.Count - 10);
            rects[0] = united;
        }

        /// <summary>
        /// Returns false and ignores the rects when everything is already dirty; a null array marks
        /// everything dirty.
        /// </summary>
        public bool TryAddRects(Rect3D[] newRects)
        {
            if (coversAll)
            {
                return false;
            }
            if (newRects == null)
            {
                MarkAll();
                return true;
            }
            AddRects(newRects);
            foreach (Rect3D rect in newRects)
            {
                bounds.Unite(rect);
            }
            InvalidateCache();
            return true;
        }

        /// <summary>
        /// Makes the target an exact copy of this state and invalidates its cache.
        /// </summary>
        public void CopyStateTo(ElementBoundsTracker target)
        {
            target.Reset();
            target.coversAll = coversAll;
            target.rects.AddRange(rects);
            target.bounds = bounds;
            target.InvalidateCache();
        }

        /// <summary>
        /// Data flows from this tracker into target: full coverage spreads to it, and otherwise the
        /// rects and union are added to it.
        /// </summary>
        public void MergeFrom(ElementBoundsTracker target)
        {
            if (coversAll)
            {
                target.MarkAll();
                return;
            }
            if (target.coversAll)
            {
                return;
            }
            target.AddRects(rects);
            target.bounds.Unite(bounds);
            target.InvalidateCache();
        }
    }
}
