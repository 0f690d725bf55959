/*
 * Wraps a GDI+ Graphics object for drawing one fragment, and supplies the transforms, clipping,
 * brushes, pens and size limits that drawing code uses. AcquireGraphics (or BeginRender) must run
 * first: it asks the subclass for a Graphics, builds the base transform from the section-to-device
 * and device matrices, and resets the transform stack. Drawing code then nests
 * PushTransform/PopTransform and BeginEraser/EndEraser calls in matching pairs, and each change is
 * written straight into Graphics. GetDrawRestriction turns an element's size on the device into
 * flags, and CreateBrush and CreatePen read those flags to drop or simplify a brush or pen.
 * ReleaseRenderResources, also run by Dispose, disposes every GDI matrix and the Graphics.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    public abstract class ElementDrawFragmentContextGdi2D : ElementDrawFragmentContext2D
    {
        private const double GoodSize = 1e7;
        private const double SafeSize = 1e6;
        private const double SemiSafeSize = 100000D;
        private const double MaxDumbRenderedSize = 1e4;
        private const double Magnification = 1e5;

        private readonly bool isStill;
        private readonly RenderQualityGdi2D quality;

        /// <summary>
        /// GDI copy of the device matrix alone, without the section matrix; SetClip uses it so that
        /// regions are clipped in device coordinates.
        /// </summary>
        private Matrix deviceTransform;

        /// <summary>
        /// Created on the first AcquireGraphics, so PushTransform and PopTransform need that call
        /// to have run. Each stacked state owns its GDI matrix until it is popped back into
        /// currentTransform or released.
        /// </summary>
        private Stack<TransformState> transformStack;
        /// <summary>
        /// Struct field, so its GdiTransform can be disposed and set to null in place. It is always
        /// the matrix last written to Graphics.Transform.
        /// </summary>
        private TransformState currentTransform;

        /// <summary>
        /// Nesting count for BeginEraser/EndEraser; savedCompositingMode holds a valid value only
        /// while this is at least 1.
        /// </summary>
        private int eraserDepth = 0;
        private CompositingMode savedCompositingMode;

        private DeviceRenderContext renderContext;
        private System.Drawing.Graphics graphics;

        private Rect2D cameraShiftDeviceRect;
        private System.Nullable<RectangleF> printRect;

        internal abstract bool GetGraphics();
        internal abstract void ReleaseGraphics();
        internal abstract Matrix2D GetDeviceTransform();

        internal ElementDrawFragmentContextGdi2D(bool option, bool isStill, RenderQualityGdi2D quality)
            : base(option)
        {
            this.isStill = isStill;
            this.quality = quality;
        }

        public bool IsStill
        {
            get
            {
                return isStill;
            }
        }

        public RenderQualityGdi2D Quality
        {
            get
            {
                return quality;
            }
        }

        public DeviceRenderContext RenderContext
        {
            get
            {
                return renderContext;
            }
            private set
            {
                renderContext = value;
            }
        }

        public System.Drawing.Graphics Graphics
        {
            get
            {
                return graphics;
            }
            protected set
            {
                graphics = value;
            }
        }

        public Rect2D CameraShiftDeviceRect
        {
            get
            {
                return cameraShiftDeviceRect;
            }
            private set
            {
                cameraShiftDeviceRect = value;
            }
        }

        private System.Nullable<System.Drawing.RectangleF> PrintRect
        {
            get
            {
                return this.printRect;
            }
            set
            {
                this.printRect = value;
            }
        }

        /// <summary>
        /// Returns null and keeps the new RenderContext when the subclass has no Graphics; in that
        /// case the transform state is left untouched. The earlier current GDI matrix is disposed
        /// here only when releaseResources is true.
        /// </summary>
        internal System.Drawing.Graphics AcquireGraphics(DeviceRenderContext renderContext, bool releaseResources)
        {
            if (releaseResources)
            {
                this.ReleaseRenderResources();
            }

            this.RenderContext = renderContext;

            if (!GetGraphics())
            {
                return null;
            }

            var matrix = this.GetDeviceTransform();

            deviceTransform = GeometryConverter.ToGdi(matrix);

            if (transformStack == null)
            {
                transformStack = new Stack<TransformState>();
            }
            else
            {
                // Stacked states left over from an unbalanced earlier render are disposed, so
                // their GDI matrices do not outlive the reset.
                foreach (var item in transformStack)
                {
                    item.GdiTransform.Dispose();
                }
                transformStack.Clear();
            }

            // The base transform combines the section-to-device matrix with the device matrix, and
            // every later push builds on top of it.
            var matrix2 = this.SectionToDeviceMatrix * matrix;

            this.currentTransform = new TransformState(matrix2);

            this.Graphics.Transform = this.currentTransform.GdiTransform;
            return this.Graphics;
        }

        public void BeginRender(DeviceRenderContext renderContext)
        {
            // The Graphics that AcquireGraphics returns, or its null, is dropped; callers read the
            // Graphics property instead.
            this.AcquireGraphics(renderContext, false);
        }

        public void EndRender()
        {
            // Only the subclass releases the Graphics here; transform matrices stay alive until
            // ReleaseRenderResources or Dispose runs.
            this.ReleaseGraphics();
            this.RenderContext = null;
        }

        internal void ReleaseRenderResources()
        {
            if (transformStack != null)
            {
                foreach (var item in transformStack)
                {
                    item.GdiTransform.Dispose();
                }
                transformStack.Clear();
            }
            // currentTransform is not on the stack, so its matrix needs its own disposal; setting
            // it to null stops a later call from disposing it twice.
            if (this.currentTransform.GdiTransform != null)
            {
                this.currentTransform.GdiTransform.Dispose();
                this.currentTransform.GdiTransform = null;
            }
            if (deviceTransform != null)
            {
                deviceTransform.Dispose();
                deviceTransform = null;
            }
            if (this.Graphics != null)
            {
                this.Graphics.Dispose();
                this.Graphics = null;
            }
        }

        /// <summary>
        /// The new transform is the product matrix * current transform, so nested pushes pile up on
        /// the base transform. The previous state keeps its own GDI matrix on the stack, ready for
        /// PopTransform to restore.
        /// </summary>
        public void PushTransform(Matrix2D matrix)
        {
            this.transformStack.Push(this.currentTransform);
            var matrix2 = matrix * this.currentTransform.Transform;
            this.currentTransform = new TransformState(matrix2);
            this.Graphics.Transform = this.currentTransform.GdiTransform;
        }

        public void PushTransform(Vector2 translation)
        {
            PushTransform(Matrix2D.Translation(translation));
        }

        /// <summary>
        /// Disposes only the popped level's GDI matrix; the restored state's matrix is still alive
        /// because pushing did not dispose it. An unbalanced pop empties the Stack and throws
        /// InvalidOperationException.
        /// </summary>
        public void PopTransform()
        {
            if (this.currentTransform.GdiTransform != null)
            {
                this.currentTransform.GdiTransform.Dispose();
            }
            this.currentTransform = this.transformStack.Pop();
            this.Graphics.Transform = this.currentTransform.GdiTransform;
        }

        internal void RestoreDeviceTransform()
        {
            this.Graphics.Transform = deviceTransform;
        }

        internal void ApplyCurrentTransform()
        {
            this.Graphics.Transform = this.currentTransform.GdiTransform;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("PushTransform")]
        public void BeginTransform(Matrix2D matrix)
        {
            PushTransform(matrix);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("PopTransform")]
        public void EndTransform()
        {
            PopTransform();
        }
        
        /// <summary>
        /// With no print rectangle and no region the clip is reset to unbounded. The print
        /// rectangle is set under the current world transform and replaces the old clip. A region
        /// is then intersected with it, or replaces the clip when there is no print rectangle.
        /// </summary>
        public void SetClip(Region region)
        {
            if (this.PrintRect == null && region == null)
            {
                this.Graphics.ResetClip();
                return;
            }

            var replace = CombineMode.Replace;
            var rect = this.PrintRect;
            if (rect != null)
            {
                var graphics = this.Graphics;
                var value = rect.Value;
                graphics.SetClip(value, replace);
                replace = CombineMode.Intersect;
            }

            if (region != null)
            {
                // The region is applied under the device-only transform, and the finally block
                // puts the current transform back even if SetClip throws.
                this.RestoreDeviceTransform();
                try
                {
                    this.Graphics.SetClip(region, replace);
                }
                finally
                {
                    this.ApplyCurrentTransform();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseRenderResources();
            }
            base.Dispose(disposing);
        }

        public ElementBrushGdi2D CreateSolidBrush(uint color)
        {
            // Returns null when the top eight bits of color are all zero, so the caller draws no
            // fill.
            if ((color & 4278190080U) == 0U)
            {
                return null;
            }
            var brushFragment = new SolidElementBrushFragmentGdi2D(0U, color);
            return brushFragment.CreateBrush(this, Vector2.Zero, null);
        }

        /// <summary>
        /// Null comes back for a null fragment or when the restriction has NoDraw or NullBrush set.
        /// Solid fragments ignore position and translation and are always created at Vector2.Zero.
        /// </summary>
        public ElementBrushGdi2D CreateBrush(ElementBrushFragmentGdi2D brushFragment, Vector2 elementPosition, DrawRestrictionGdi2D drawRestriction, System.Nullable<Vector2> translation)
        {
            var brushFragment2 = brushFragment;
            if (brushFragment2 == null)
            {
                return null;
            }
            if ((drawRestriction & DrawRestrictionGdi2D.NoDraw) != DrawRestrictionGdi2D.None)
            {
                return null;
            }
            if ((drawRestriction & DrawRestrictionGdi2D.NullBrush) != DrawRestrictionGdi2D.None)
            {
                return null;
            }
            if (brushFragment2 is SolidElementBrushFragmentGdi2D)
            {
                return brushFragment2.CreateBrush(this, Vector2.Zero, null);
            }

            return brushFragment2.CreateBrush(this, elementPosition, translation);
        }

        public ElementBrushGdi2D CreateBrush(ElementBrushFragmentGdi2D brushFragment, Vector2 elementPosition, DrawRestrictionGdi2D drawRestriction)
        {
            return CreateBrush(brushFragment, elementPosition, drawRestriction, null);
        }

        public ElementBrushGdi2D CreateBrush(ElementBrushFragmentGdi2D brushFragment, Vector2 elementPosition)
        {
            return CreateBrush(brushFragment, elementPosition, DrawRestrictionGdi2D.None, null);
        }

        /// <summary>
        /// Brush and pen are built with the same restriction; the pair is null only when both come
        /// back null, so one half may be null.
        /// </summary>
        public ElementBrushAndPenGdi2D CreateBrushAndPen(
            ElementBrushFragmentGdi2D brushFragment,
            ElementPenFragmentGdi2D penFragment,
            Vector2 elementPosition,
            DrawRestrictionGdi2D drawRestriction,
            System.Nullable<Vector2> translation)
        {
            var brush = this.CreateBrush(brushFragment, elementPosition, drawRestriction, translation);
            var pen = this.CreatePen(penFragment, drawRestriction);
            if (brush != null || pen != null)
            {
                return new ElementBrushAndPenGdi2D(brush, pen);
            }
            return null;
        }

        public ElementBrushAndPenGdi2D CreateBrushAndPen(
            ElementBrushFragmentGdi2D brushFragment,
            ElementPenFragmentGdi2D penFragment,
            Vector2 elementPosition,
            DrawRestrictionGdi2D drawRestriction)
        {
            return CreateBrushAndPen(brushFragment, penFragment, elementPosition, drawRestriction, null);
        }

        public ElementBrushAndPenGdi2D CreateBrushAndPen(ElementBrushFragmentGdi2D brushFragment, ElementPenFragmentGdi2D penFragment, Vector2 elementPosition)
        {
            return CreateBrushAndPen(brushFragment, penFragment, elementPosition, DrawRestrictionGdi2D.None, null);
        }

        /// <summary>
        /// True only when the base context supports pen dash styles and the fragment has a
        /// non-empty dash array.
        /// </summary>
        public bool CapsDashStyle(ElementPenFragmentGdi2D pen)
        {
            return base.CapsPenDashStyle && pen != null && pen.DashStyle != null && pen.DashStyle.Length != 0;
        }

        public bool CapsDashStyle(ElementPenGdi2D pen)
        {
            return base.CapsPenDashStyle && pen != null && pen.HasDashStyle;
        }

        /// <summary>
        /// The SolidPen restriction clears the dash style on the fragment passed in, so the change
        /// lasts after this call. Thickness is adjusted for this context before the pen is built at
        /// the context's render quality.
        /// </summary>
        public ElementPenGdi2D CreatePen(ElementPenFragmentGdi2D penFragment, DrawRestrictionGdi2D drawRestriction)
        {
            if (penFragment == null)
            {
                return null;
            }
            if ((drawRestriction & DrawRestrictionGdi2D.NoDraw) != DrawRestrictionGdi2D.None)
            {
                return null;
            }
            else if ((drawRestriction & DrawRestrictionGdi2D.SolidPen) != DrawRestrictionGdi2D.None)
            {
                penFragment.ClearDashStyle();
            }

            penFragment.AdjustThickness(this);
            return penFragment.CreatePen(Quality);
        }

        public ElementPenGdi2D CreatePen(ElementPenFragmentGdi2D penFragment)
        {
            return CreatePen(penFragment, DrawRestrictionGdi2D.None);
        }

        /// <summary>
        /// Only the outermost call saves the compositing mode and may switch to SourceCopy. Nested
        /// calls change nothing; they only check that the current mode agrees, which is SourceCopy
        /// for an eraser and SourceOver otherwise, and throw when it does not.
        /// </summary>
        public void BeginEraser(bool isEraser)
        {
            this.eraserDepth++;
            if (this.eraserDepth == 1)
            {
                this.savedCompositingMode = this.Graphics.CompositingMode;
                if (isEraser)
                {
                    this.Graphics.CompositingMode = CompositingMode.SourceCopy;
                }
                return;
            }
            if (this.eraserDepth <= 1)
            {
                throw new InvalidOperationException();
            }
            if (isEraser)
            {
                if (this.Graphics.CompositingMode != CompositingMode.SourceCopy)
                {
                    throw new InvalidOperationException();
                }
            }
            else if (this.Graphics.CompositingMode != CompositingMode.SourceOver)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Only the outermost call restores the saved mode; a call with no matching BeginEraser
        /// throws before the count can drop below zero.
        /// </summary>
        public void EndEraser()
        {
            if (this.eraserDepth == 1)
            {
                this.Graphics.CompositingMode = this.savedCompositingMode;
            }
            else if (this.eraserDepth <= 1)
            {
                throw new InvalidOperationException();
            }
            this.eraserDepth--;
        }

        /// <summary>
        /// Measures the larger side of the rough device-space bounds of a size-by-size box at the
        /// origin, after the optional matrix and then the section-to-device matrix. For example, a
        /// 2000 x 10 size under a scale of 100 measures 200000: that is at least 1e5 but under 1e6,
        /// so only SolidPen is set. At 1e6 NullBrush is added, and from 1e7 on All is returned
        /// instead.
        /// </summary>
        public DrawRestrictionGdi2D GetDrawRestriction(
            Vector2 size,
            System.Nullable<Matrix2D> matrix)
        {
            var drawRestrictionGdi2D = DrawRestrictionGdi2D.None;
            var matrix2D = base.SectionToDeviceMatrix;
            if (matrix != null)
            {
                matrix2D = matrix.Value * matrix2D;
            }

            var rect2D = new Rect2D(Vector2.Zero, size);
            var transformedRoughBounds = rect2D.GetTransformedRoughBounds(matrix2D);
            var num = System.Math.Max(transformedRoughBounds.Size.X,
                                      transformedRoughBounds.Size.Y);
            if (num >= 1e7)
            {
                drawRestrictionGdi2D = DrawRestrictionGdi2D.All;
            }
            else
            {
                if (num >= 100000D)
                {
                    drawRestrictionGdi2D |= DrawRestrictionGdi2D.SolidPen;
                }
                if (num >= 1e6)
                {
                    drawRestrictionGdi2D |= DrawRestrictionGdi2D.NullBrush;
                }
            }

            return drawRestrictionGdi2D;
        }

        public DrawRestrictionGdi2D GetDrawRestriction(Vector2 size)
        {
            return GetDrawRestriction(size, null);
        }

        public DrawRestrictionGdi2D GetDrawRestriction(double size, System.Nullable<Matrix2D> matrix)
        {
            var size2 = new Vector2(size, size);
            return GetDrawRestriction(size2, matrix);
        }

        public DrawRestrictionGdi2D GetDrawRestriction(double size)
        {
            return GetDrawRestriction(size, null);
        }

        /// <summary>
        /// Points whose X and Y both lie in [-10000, 10000] return null with a zero translation.
        /// Any other point returns a translation matrix to that point, and translation is set to
        /// the point's negation. For example (25000, 3) gives a translate-by-(25000, 3) matrix and
        /// translation (-25000, -3), so the two cancel.
        /// </summary>
        public Matrix2D? GetSuitableTranslation(Vector2 point, out Vector2 translation)
        {
            translation = Vector2.Zero;
            if (-10000.0 <= point.X)
            {
                if (-10000.0 <= point.Y)
                {
                    if (point.X <= 10000.0)
                    {
                        if (point.Y <= 10000.0)
                        {
                            return null;
                        }
                    }
                }
            }
            translation = point;
            var value = Matrix2D.Translation(translation);
            translation = -translation;
            return value;
        }

        /// <summary>
        /// The size checks, lines and polylines all pass the same limit of 100000 to the base
        /// context; arcs and circles below pass 1e4 instead.
        /// </summary>
        public bool IsSafeSize(Vector2 size)
        {
            return base.IsSafeSize(size, 100000D);
        }

        public bool IsSafeSize(double size)
        {
            return base.IsSafeSize(size, 100000D);
        }

        public Line2D? GetSafeLine(Line2D line, ElementPenFragmentGdi2D pen)
        {
            return base.GetSafeLine(line, pen, 100000D);
        }

        public ElementDrawFragmentContext2D.SafeArc GetSafeArc(Arc2D arc, ElementPenFragmentGdi2D pen)
        {
            var magnification = 1e4D;
            return base.GetSafeArc(arc, pen, magnification);
        }

        public ElementDrawFragmentContext2D.SafeArc GetSafeArc(Circle2D circle, ElementPenFragmentGdi2D pen)
        {
            var magnification = 1e4D;
            return base.GetSafeArc(circle, pen, magnification);
        }

        public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polyline2D polyline, ElementPenFragmentGdi2D pen)
        {
            return base.GetSafePolyline(polyline, pen, 100000D);
        }

        public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polygon2D polygon, ElementPenFragmentGdi2D pen)
        {
            return base.GetSafePolyline(polygon, pen, 100000D);
        }

        /// <summary>
        /// Sets the camera-shift rectangle to the full width-by-height viewport and clears the
        /// print rectangle, so SetClip then clips by region alone.
        /// </summary>
        internal void ApplyViewport(double scale, int width, int height, double originX, double originY, bool flag)
        {
            base.SetViewportForDumbRender(scale, width, height, originX, originY, flag);
            this.CameraShiftDeviceRect = new Rect2D(0, 0, width, height);
            this.PrintRect = null;
        }

        /// <summary>
        /// The view must also be a View; if not, the cast throws before CameraShiftDeviceRect is
        /// set. The print rectangle is cleared first and set again only when the base context has a
        /// PrintRectSource after SetViewport.
        /// </summary>
        internal void ApplyViewState(CyteNo.TrendX.VisualModel.Base2D.View2D view)
        {
            base.SetViewport(view);
            this.CameraShiftDeviceRect = ((View)view).CameraShiftDeviceRect;
            this.PrintRect = null;

            var printRectSource = base.PrintRectSource;
            if (printRectSource != null)
            {
                this.PrintRect = CyteNo.TrendX.Graphics.Gdi.GeometryConverter.ToGdi(printRectSource.Value);
            }
        }

        /// <summary>
        /// Holds the same transform in two forms: the Matrix2D for composing later pushes and the
        /// GDI Matrix written to Graphics; the GDI copy must be disposed by whoever holds the
        /// state.
        /// </summary>
        private struct TransformState
        {
            public Matrix2D Transform;
            public Matrix GdiTransform;

            public TransformState(Matrix2D transform)
            {
                this.Transform = transform;
                this.GdiTransform = GeometryConverter.ToGdi(transform);
            }
        }
    }
}
