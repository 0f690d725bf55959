/*
 * Maps a 2D section onto the output device and keeps the derived geometry: the visible viewport
 * rectangle, the uniform section-to-device scale, the forward and inverse device matrices, and the
 * media-to-section factor used for pen widths. Each of these is computed on first read and stored
 * in a nullable field. ResetInfo clears them all when the device size, the camera or the attached
 * section's coordinate system changes. It also passes the active command's cursor depth to a
 * control render target, and it re-renders when a pen, dash, material or colour setting actually
 * changes value.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using System.Windows;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public class View2D : View
    {
        /// <summary>
        /// Widths in media units. They are multiplied by MediaToSectionScaling to get thicknesses
        /// in section units, so on-screen size stays the same at any zoom.
        /// </summary>
        private const double ThinPenWidth = 0.18;
        private const double SystemForegroundPenWidth = 0.18;
        private const double SystemBackgroundPenWidth = 0.54;

        /// <summary>
        /// Assigned only in the static constructor at the end of the class, and used by the
        /// parameterless constructor.
        /// </summary>
        public static readonly ViewBehavior DefaultBehavior;

        private Snapper2D snapper;
        /// <summary>
        /// Lazily computed caches. Some are built from others (ViewportBounds from ViewportRect,
        /// DeviceToSectionMatrix from SectionToDeviceMatrix), so ResetInfo must clear them
        /// together, or a stale value would outlive its source.
        /// </summary>
        private RotatedRect2D? viewportRect;
        private Rect2D? viewportBounds;
        private Vector2? sectionToDeviceScaling = null;
        private Matrix2D? sectionToDeviceMatrix = null;
        private Matrix2D? deviceToSectionMatrix = null;
        private double? deviceToSectionScaling = null;
        private double? mediaToSectionScaling = null;

        private PenThicknessRepresentation penThicknessRepresentation = PenThicknessRepresentation.Print;
        private PenDashStyleRepresentation penDashStyleRepresentation = PenDashStyleRepresentation.Print;
        private MaterialRepresentation materialRepresentation = MaterialRepresentation.Print;
        private ColorRepresentationKey colorRepresentationKey = ColorRepresentationKey.PenColor;


        #region Constructor
        public View2D(ViewBehavior behavior) :
            base(behavior)
        {
            // These handlers keep the cached geometry and the cursor in step with the base view's
            // lifecycle events for as long as this instance exists.
            DeviceSizeChanged += new EventHandler(this_DeviceSizeChanged);
            CameraChanged += new EventHandler<CameraChangedEventArgs>(this_CameraChanged);
            SectionAttached += new EventHandler(this_SectionAttached);
            SectionDetaching += new EventHandler(this_SectionDetaching);
            CommandManagerAttached += new EventHandler(this_CommandManagerAttached);
            CommandManagerDetaching += new EventHandler(this_CommandManagerDetaching);
        }

        public View2D() :
            this(DefaultBehavior)
        {
        }
        #endregion


        #region Property
        public new RenderTarget2D RenderTarget
        {
            get
            {
                return (RenderTarget2D)base.RenderTarget;
            }
            set
            {
                base.RenderTarget = value;
            }
        }

        public new ViewControl2D Control
        {
            get
            {
                return (ViewControl2D)base.Control;
            }
            set
            {
                base.Control = value;
            }
        }

        public ModelExtension2D ModelExtension2D
        {
            get
            {
                return Model.GetExtension<ModelExtension2D>();
            }
        }

        public new CommandSupport2D CommandSupport2D
        {
            get
            {
                return CommandManager.GetSupport<CommandSupport2D>();
            }
        }

        public new Camera2D Camera
        {
            get
            {
                return (Camera2D)base.Camera;
            }
            set
            {
                // A null camera is rejected, because every cached transform reads Camera without a
                // null check.
                if (value == null)
                    throw new ArgumentException();

                base.Camera = value;
            }
        }
        #endregion


        #region Cursor methods
        /// <summary>
        /// Does nothing unless the render target implements IControlRenderTarget2D. It passes the
        /// depth of the command manager's cursor block, or null when there is no cursor block.
        /// </summary>
        private void UpdateCursor()
        {
            IControlRenderTarget2D controlRenderTarget = RenderTarget as IControlRenderTarget2D;
            if (controlRenderTarget == null)
                return;

            int? cursorDepth = null;
            ElementBlock cursorElementBlock = CommandManager.ElementBlocks.Cursor;
            if (cursorElementBlock != null)
                cursorDepth = cursorElementBlock.CursorDepth;

            controlRenderTarget.OnActiveCommandChanged(cursorDepth);
        }
        #endregion


        #region View methods

        public override View CreateInstance()
        {
            return new View2D();
        }

        /// <summary>
        /// The cast throws if source is not a View2D. The settings are copied through the
        /// properties, so each one that differs triggers UpdateRender on this view.
        /// </summary>
        public override void CloneCore(View source)
        {
            base.CloneCore(source);

            View2D source2D = (View2D)source;
            PenThicknessRepresentation = source2D.PenThicknessRepresentation;
            PenDashStyleRepresentation = source2D.PenDashStyleRepresentation;
            MaterialRepresentation = source2D.MaterialRepresentation;
            ColorRepresentationKey = source2D.ColorRepresentationKey;
            ElementRenderOrder = source2D.ElementRenderOrder;
        }

        protected override Snapper Snapper
        {
            get
            {
                // Created on first use and then kept for the life of the view.
                if (snapper == null)
                    snapper = new Snapper2D(this);

                return snapper;
            }
        }

        private void this_DeviceSizeChanged(object sender, EventArgs args)
        {
            ResetInfo();
        }

        private void this_CameraChanged(object sender, EventArgs args)
        {
            ResetInfo();
        }

        private void this_SectionAttached(object sender, EventArgs args)
        {
            ResetInfo();
            // Subscribing here and unsubscribing in the detaching handler, while Section is still
            // set, means a section's coordinate changes only reset this view while it is attached.
            // Removing works because a new delegate to the same method and target compares equal.
            Section.CoordinateSystemChanged += new EventHandler(this_TransformChanged);
        }

        private void this_SectionDetaching(object sender, EventArgs args)
        {
            Section.CoordinateSystemChanged -= new EventHandler(this_TransformChanged);
            ResetInfo();
        }

        private void this_CommandManagerAttached(object sender, EventArgs args)
        {
            UpdateCursor();
            // The cursor is refreshed right away on attach, and then again on each active command
            // change until detaching removes the handler.
            CommandManager.ActiveCommandChanged += new EventHandler(manager_ActiveCommandChanged);
        }

        private void this_CommandManagerDetaching(object sender, EventArgs args)
        {
            CommandManager.ActiveCommandChanged -= new EventHandler(manager_ActiveCommandChanged);
            UpdateCursor();
        }

        private void manager_ActiveCommandChanged(object sender, EventArgs args)
        {
            UpdateCursor();
        }

        public override GeometryQueryRange CreateProbeGeometryQueryRange(View inputView, Rect2D bounds)
        {
            return new Rect2DGeometryQueryRange(bounds);
        }

        public PenThicknessRepresentation PenThicknessRepresentation
        {
            get
            {
                return penThicknessRepresentation;
            }
            set
            {
                // The equality check skips a needless full element re-render when the value is
                // unchanged. SetupForPrintCore and CloneCore rely on this.
                if (penThicknessRepresentation == value)
                    return;

                penThicknessRepresentation = value;
                UpdateRender(UpdateRenderContent.Element);
            }
        }

        public PenDashStyleRepresentation PenDashStyleRepresentation
        {
            get
            {
                return penDashStyleRepresentation;
            }
            set
            {
                if (penDashStyleRepresentation == value)
                    return;

                penDashStyleRepresentation = value;
                UpdateRender(UpdateRenderContent.Element);
            }
        }

        public MaterialRepresentation MaterialRepresentation
        {
            get
            {
                return materialRepresentation;
            }
            set
            {
                if (materialRepresentation == value)
                    return;

                materialRepresentation = value;
                UpdateRender(UpdateRenderContent.Element);
            }
        }

        public ColorRepresentationKey ColorRepresentationKey
        {
            get
            {
                return colorRepresentationKey;
            }
            set
            {
                if (colorRepresentationKey == value)
                    return;

                colorRepresentationKey = value;
                UpdateRender(UpdateRenderContent.Element);
            }
        }

        public double ThinPenThickness
        {
            get
            {
                double border = ThinPenWidth; //細い線
                return border * MediaToSectionScaling;
            }
        }

        public double SystemBackgroundPenThickness
        {
            get
            {
                double border = SystemBackgroundPenWidth; //システム用　背景
                return border * MediaToSectionScaling;
            }
        }

        public double SystemForegroundPenThickness
        {
            get
            {
                double border = SystemForegroundPenWidth; //システム用　全面
                return border * MediaToSectionScaling;
            }
        }

        public RotatedRect2D ViewportRect
        {
            get
            {
                if (!viewportRect.HasValue)
                {
                    Vector2 screenSize = Camera.ScreenSize;

                    RotatedRect2D rect = new RotatedRect2D();
                    rect.Size = screenSize;

                    // The cross-multiplied test avoids a division. It is true when the device is
                    // relatively wider than the screen area. One screen axis is widened to match
                    // the device aspect ratio, so the whole camera screen area stays visible.
                    // Example: screen (100,50), device (400,100): 10000 < 20000, so X becomes
                    // 50*400/100 = 200 and the size is (200,50).
                    if (screenSize.X * DeviceSize.Y < screenSize.Y * DeviceSize.X) //横長
                        rect.Size.X = rect.Size.Y * DeviceSize.X / DeviceSize.Y;
                    else //縦長
                        rect.Size.Y = rect.Size.X * DeviceSize.Y / DeviceSize.X;

                    // Centres the rectangle on the screen origin, then maps that corner into
                    // section coordinates and applies the camera's rotation.
                    rect.Origin = -(rect.Size / 2);
                    rect.Origin.TransformPoint(Camera.ScreenToSectionMatrix);
                    rect.Angle = Camera.Angle;

                    viewportRect = rect;
                }

                return viewportRect.Value;
            }
        }

        public Rect2D ViewportBounds
        {
            get
            {
                // These are axis-aligned bounds of a possibly rotated rectangle, so they can be
                // larger than the visible area.
                if (!viewportBounds.HasValue)
                    viewportBounds = ViewportRect.Bounds;

                return viewportBounds.Value;
            }
        }

        public Vector2 SectionToDeviceScaling
        {
            get
            {
                if (!sectionToDeviceScaling.HasValue)
                {
                    Vector2 screenSize = Camera.ScreenSize;

                    Vector2 scaling = Vector2.Zero;
                    // Chooses min(device/screen) per axis, so both components have the same
                    // magnitude. The Y component is negated to flip the vertical axis. Example:
                    // screen (100,50), device (400,100) gives scaling (200,100), divided by the
                    // screen size, which is (2,-2).
                    if (screenSize.X * DeviceSize.Y < screenSize.Y * DeviceSize.X) //横長
                    {
                        scaling.Y = DeviceSize.Y;
                        scaling.X = DeviceSize.Y * screenSize.X / screenSize.Y;
                    }
                    else //縦長
                    {
                        scaling.X = DeviceSize.X;
                        scaling.Y = DeviceSize.X * screenSize.Y / screenSize.X;
                    }

                    sectionToDeviceScaling = new Vector2(
                        scaling.X / screenSize.X,
                        -scaling.Y / screenSize.Y
                    );
                }

                return sectionToDeviceScaling.Value;
            }
        }

        public Matrix2D SectionToDeviceMatrix
        {
            get
            {
                if (!sectionToDeviceMatrix.HasValue)
                {
                    // Applied after the camera's section-to-screen transform. The translation by
                    // half the device size puts the screen origin at the device centre.
                    Matrix2D scaleDeviceMatrix =
                        Matrix2D.Scaling(SectionToDeviceScaling) *
                        Matrix2D.Translation(DeviceSize / 2);


                    sectionToDeviceMatrix = Camera.SectionToScreenMatrix * scaleDeviceMatrix;
                }

                return sectionToDeviceMatrix.Value;
            }
        }

        public Matrix2D DeviceToSectionMatrix
        {
            get
            {
                if (!deviceToSectionMatrix.HasValue)
                {
                    // Matrix2D is copied into a local, so Invert changes only that copy before it
                    // is cached.
                    Matrix2D matrix = SectionToDeviceMatrix;
                    matrix.Invert();
                    deviceToSectionMatrix = matrix;
                }

                return deviceToSectionMatrix.Value;
            }
        }

        public double DeviceToSectionScaling
        {
            get
            {
                if (!deviceToSectionScaling.HasValue)
                    deviceToSectionScaling = 1 / SectionToDeviceScaling.X;

                return deviceToSectionScaling.Value;
            }
        }

        public double MediaToSectionScaling
        {
            get
            {
                if(!mediaToSectionScaling.HasValue)
                {
                    // Uses the default resolution when no render target is set. The value stays
                    // cached until ResetInfo runs.
                    double deviceResolution = RenderTarget != null ? RenderTarget.DeviceResolution : RenderTarget2D.DefaultDeviceResolution;
                    mediaToSectionScaling = deviceResolution * DeviceToSectionScaling;
                }

                return mediaToSectionScaling.Value;
            }
        }

        private void ResetInfo()
        {
            viewportRect = null;
            viewportBounds = null;
            sectionToDeviceScaling = null;
            sectionToDeviceMatrix = deviceToSectionMatrix = null;
            deviceToSectionScaling = mediaToSectionScaling = null;
        }

        public override Vector2 ViewportSize
        {
            get
            {
                return ViewportRect.Size;
            }
        }

        public override MatrixPair4 ViewMatrix
        {
            get
            {
                return Section.CoordinateSystem.Matrix;
            }
        }

        public override MatrixPair4 ScreenMatrix
        {
            get
            {
                // Lifts the 2D screen-to-section pair into a 4x4 pair and combines it with the
                // section's coordinate system matrix.
                return (MatrixPair4)ScreenToSectionMatrix2D.Value * ViewMatrix;
            }
        }

        public override MatrixPair2D? ScreenToSectionMatrix2D
        {
            get
            {
                                        // Always returns a value, so callers such as ScreenMatrix
                                        // can read .Value safely.
                                        return new MatrixPair2D(
                    Camera.ScreenToSectionMatrix,
                    Camera.SectionToScreenMatrix
                );
            }
        }

        public override Point? TransformPositionViewToDevice(Vector3 position)
        {
            // The Z component is dropped, because the device mapping is purely 2D.
            Vector2 newPosition = (Vector2)position;
            newPosition.TransformPoint(SectionToDeviceMatrix);
            return (Point)newPosition;
        }

        public override Line3D TransformPositionDeviceToView(Point position)
        {
            Vector2 newPosition = (Vector2)position;
            newPosition.TransformPoint(DeviceToSectionMatrix);
            // A 2D device point has no depth. It becomes a line through the section point along
            // -Z.
            return new Line3D((Vector3)newPosition, -Vector3.UnitZ);
        }

        public override Vector3 GetEyeVector(Vector3 position)
        {
            // The position argument is ignored. Every point shares the section's -Z axis,
            // transformed as a direction into world space.
            Vector3 localEye = -Vector3.UnitZ;
            localEye.TransformVector(Section.CoordinateSystem.LocalToWorldMatrix);
            return localEye;
        }


        #endregion

        #region Draw methods

        protected override bool IntersectsWithViewportCore(Rect3D bounds, Rect3D? clipRect)
        {
            // Only X and Y are compared. With no clip rectangle, the cached ViewportBounds is
            // used.
            Rect2D bounds2 = (Rect2D)bounds;
            Rect2D clipRect2 = clipRect == null ? ViewportBounds : (Rect2D)clipRect;
            return bounds2.IntersectsWith(clipRect2);
        }

        private void this_TransformChanged(object sender, EventArgs args)
        {
            ResetInfo();
        }


        public virtual ElementsDrawer2D CreateElementsDrawer()
        {
            return new ElementsDrawer2D(this);
        }

        public Rect2D? EnabledPrintRect
        {
            get
            {
                // Returns a rectangle only when printing, a sheet is enabled and that sheet clips.
                // Otherwise it returns null, meaning no print clipping.
                if (!IsPrinting)
                    return null;

                Sheet sheet = EnabledSheet;
                if (sheet == null)
                    return null;

                if (!sheet.Clips)
                    return null;

                return Rect2D.Intersect(sheet.ContentSheetRect, sheet.ContentPrintRect);
            }
        }

        protected override void SetupForPrintCore()
        {
            base.SetupForPrintCore();

            // Forces print defaults. Each setter re-renders only if its value actually changes.
            PenThicknessRepresentation = PenThicknessRepresentation.Print;
            PenDashStyleRepresentation = PenDashStyleRepresentation.Print;
            MaterialRepresentation = MaterialRepresentation.Print;
            ColorRepresentationKey = ColorRepresentationKey.PenColor;

        }

        protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            // Paragraphs are added with an empty caption, followed by the current representation
            // settings and render order.
            documentator.AddParagraph("", PenThicknessRepresentation, PenDashStyleRepresentation, MaterialRepresentation);
            documentator.AddParagraph("", ColorRepresentationKey);
            documentator.AddParagraph("", ElementRenderOrder);
        }

        public override Vector3? DrawBoundsMargin
        {
            get
            {
                double marginScalar;
                // Edit scales the largest map thickness by MediaToSectionScaling. Print divides it
                // by the figure map's root scale. Uniform and any other value use the thin pen
                // thickness.
                switch (PenThicknessRepresentation)
                {
                    case PenThicknessRepresentation.Edit:
                    case PenThicknessRepresentation.Print:
                        marginScalar = Model.PenThicknessMap.MaxThickness;

                        switch (PenThicknessRepresentation)
                        {
                            case PenThicknessRepresentation.Edit:
                                { marginScalar *= MediaToSectionScaling; } break;

                            case PenThicknessRepresentation.Print:
                                { marginScalar /= Model.FigureMap.RootScale; } break;
                        }
                        break;

                    case PenThicknessRepresentation.Uniform:
                    default:
                        marginScalar = ThinPenThickness;
                        break;
                }

                // Example: Uniform with a thin pen of 0.3 and DeviceToSectionScaling 0.5 gives
                // (0.3 + 0.5) / 2 = 0.4 on X and Y, with Z kept at 0.
                marginScalar += (1 * DeviceToSectionScaling); //描画領域外周1ピクセル分を、
                marginScalar /= 2; //幅から半径に変換

                return new Vector3(marginScalar, marginScalar, 0);
            }
        }
        #endregion


        static View2D()
        {
            // The combined flags that View2D() passes to the base constructor.
            DefaultBehavior = ViewBehavior.LogicalView | ViewBehavior.Movable | ViewBehavior.Intensive;
        }
    }

}
