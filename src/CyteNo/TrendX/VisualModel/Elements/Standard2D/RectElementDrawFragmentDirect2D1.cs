/*
 * Draws a rectangle element through Direct2D and picks a drawing path from how an optional
 * transform reshapes the rectangle. Draw asks Rect2D.TransformSuitably for a kind code. Kind 0
 * yields a plain Rect2D, kind 1 a RotatedRect2D handed to the rotated-rect fragment, and kind 2 a
 * Polygon2D handed to the polygon fragment. For kind 0, a size check chooses between drawing the
 * rectangle directly (with an optional pushed translation) and drawing its corners as a polygon.
 * Every path shares the same brush and pen fragments.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;
using D2DGeometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class RectElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        readonly ElementBrushFragmentDirect2D1 brush;
        readonly ElementPenFragmentDirect2D1 pen;
        /// <summary>
        /// Null means the rectangle is drawn as stored, with no transform applied.
        /// </summary>
        readonly Matrix2D? transform;
        readonly Rect2D rect;
        public RectElementDrawFragmentDirect2D1(
            ElementBrushFragmentDirect2D1 brush, ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix, Rect2D rect
        )
        {
            this.brush = brush;
            this.pen = pen;
            this.transform = matrix;
            this.rect = rect;
        }

        /// <summary>
        /// Starts from true and ANDs in the brush's answer, so a missing brush counts as success.
        /// The pen is not consulted here or in UnkeepResources.
        /// </summary>
        public override bool KeepResources()
        {
            var result = true;
            if (brush != null) result &= brush.KeepResources();
            return result;
        }

        public override void UnkeepResources()
        {
            if (brush != null) brush.UnkeepResources();
        }

        /// <summary>
        /// brush.Draw receives two callbacks: one fills the rectangle with a ready Direct2D brush,
        /// the other creates a rectangle geometry. Any geometry that the second callback creates is
        /// disposed in the finally block, even if drawing throws.
        /// </summary>
        internal static void DrawBrushRect(
            ElementDrawFragmentContextDirect2D1 context, 
            ElementBrushDirect2D1 brush, Rect2D transformedRect
        )
        {
            var rectF = GeometryConverter.ToDirect2D(transformedRect);
            var factory = context.D2dFactory;
            var renderTarget = context.D2dRenderTarget;
            D2DGeometry geometry = null;
            try
            {
                brush.Draw(context,
                    d2dBrush => renderTarget.FillRectangle(rectF, d2dBrush),
                    () => geometry = factory.CreateRectangleGeometry(rectF)
                );
            }
            finally
            {
                if (geometry != null) geometry.Dispose();
            }
        }

        /// <summary>
        /// The fill is drawn before the pen outline, so the stroke lies on top of the fill. Either
        /// half is skipped when null, so a pen-only or brush-only element still draws.
        /// </summary>
        internal static void DrawBrushAndPenRect(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushAndPenDirect2D1 brushPen, Rect2D transformedRect
        )
        {
            var rectF = GeometryConverter.ToDirect2D(transformedRect);
            var factory = context.D2dFactory;
            var renderTarget = context.D2dRenderTarget;
            if (brushPen.Brush != null)
            {
                D2DGeometry geometry = null;
                try
                {
                    brushPen.Brush.Draw(context,
                            d2dBrush => renderTarget.FillRectangle(rectF, d2dBrush),
                            () => geometry = factory.CreateRectangleGeometry(rectF)
                        );
                }
                finally
                {
                    if (geometry != null) geometry.Dispose();
                }
            }
            if (brushPen.Pen != null) brushPen.Pen.DrawRect(context, rectF, true);
        }
        static void DrawRotatedRect(
            ElementDrawFragmentContextDirect2D1 context, 
            ElementBrushFragmentDirect2D1 brushFragment, ElementPenFragmentDirect2D1 penFragment, 
            Rect2D transformedRect
        )
        {
            var pointPen = penFragment;
            var center = transformedRect.Center;
            // The translation is chosen from the rectangle's center and may be null.
            var pushedTranslation = context.GetSuitableTranslation(center);
            var restriction = context.GetDrawRestriction(pointPen);
            var brushPen = context.CreateBrushAndPen(brushFragment, penFragment, center, restriction, pushedTranslation);
            // When the context returns no brush/pen pair, the rectangle is not drawn at all.
            if (brushPen == null) return;
            using (brushPen)
            {
                // The rectangle's origin is shifted by the translation while the negated
                // translation is pushed onto the transform stack. The two offsets cancel, so the
                // rectangle lands where it would have without the shift.
                if (pushedTranslation != null)
                {
                    context.PushTransform(-pushedTranslation.Value);
                    transformedRect.Origin += pushedTranslation.Value;
                }
                try
                {
                    DrawBrushAndPenRect(context, brushPen, transformedRect);
                }
                finally
                {
                    // The pop only happens when a push did, which keeps the transform stack
                    // balanced even when drawing throws.
                    if (pushedTranslation != null)
                    {
                        context.PopTransform();
                    }
                }
            }
        }
        static void DrawTransformedRect(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 brushFragment, ElementPenFragmentDirect2D1 penFragment,
            Rect2D transformedRect
        )
        {
            // Turns the rectangle's corner points into a polygon so the polygon drawing path can
            // handle sizes the rotated path rejects.
            var polygon = new Polygon2D(transformedRect.Points);
            PolygonElementDrawFragmentDirect2D1.DrawPolygon(context, brushFragment, penFragment, polygon);
        }
        static bool IsRotatableRect(ElementDrawFragmentContextDirect2D1 context, Rect2D r)
        {
            var size = r.Size;
            // Only the rectangle's size is checked, not its position.
            return context.IsSafeSize(size);
        }

        static void DrawRotatableRect(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 brushFragment, ElementPenFragmentDirect2D1 penFragment,
            Rect2D transformedRect
        )
        {
            if (IsRotatableRect(context, transformedRect))
            {
                DrawRotatedRect(context, brushFragment, penFragment, transformedRect);
            }
            else
            {
                DrawTransformedRect(context, brushFragment, penFragment, transformedRect);
            }
        }

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            // With no transform, kind stays 0 and rotated stays equal to rect, so the
            // untransformed rectangle takes the direct-rectangle path.
            var kind = 0;
            Rect2D rotated = this.rect;
            RotatedRect2D rot = default(RotatedRect2D);
            Polygon2D transformedRect = default(Polygon2D);
            var _transform = this.transform;
            if (_transform.HasValue)
            {
                kind = Rect2D.TransformSuitably(rect, _transform.Value,
                    out rotated, out rot, out transformedRect);
            }
            // Each case uses only the out value that matches its kind. A kind outside 0 to 2 draws
            // nothing.
            switch (kind)
            {
                case 0: DrawRotatableRect(context,
                        brush, pen,
                        rotated); break;
                case 1: RotatedRectElementDrawFragmentDirect2D1.DrawRotatedRectFragment(context,
                        brush, pen,
                        rot); break;
                case 2: PolygonElementDrawFragmentDirect2D1.DrawPolygon(context,
                        brush, pen,
                        transformedRect); break;
            }
        }

    }
}
