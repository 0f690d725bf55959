/*
 * Fills and outlines a stored polygon with a brush and a pen. Draw applies the optional matrix to
 * a copy, then DrawPolygonBrushAndPen asks the context for a SafePolyline. A null result draws
 * nothing. A result with Edges set is drawn only as an outline through the polyline fragment's
 * DrawEdges. Any other result is drawn with a combined brush and pen, translated around the
 * bounds' center. KeepResources and UnkeepResources forward to the brush alone.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class PolygonElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
    {
        private readonly ElementBrushFragmentDirect3D112D _brush;

        private readonly ElementPenFragmentDirect3D112D _pen;

        private readonly Matrix2D? _matrix;

        private readonly Polygon2D _polygon;

        public PolygonElementDrawFragmentDirect3D112D(ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Matrix2D? matrix, Polygon2D polygon)
        {
            _brush = brush;
            _pen = pen;
            _matrix = matrix;
            // The polygon is cloned so that later changes to the caller's instance do not reach
            // this fragment.
            _polygon = polygon.Clone();
        }

        /// <summary>
        /// With no brush this returns true; otherwise it returns the brush's answer. The pen is
        /// never consulted.
        /// </summary>
        public override bool KeepResources()
        {
            bool result = true;
            if (_brush != null)
            {
                result &= _brush.KeepResources();
            }
            return result;
        }

        public override void UnkeepResources()
        {
            if (_brush != null)
            {
                _brush.UnkeepResources();
            }
        }

        /// <summary>
        /// The translation is looked up before the brush and pen are created and is passed to
        /// CreateBrushAndPen along with the center. The safe polyline is then shifted in place and
        /// the opposite transform is pushed, so the drawn position does not change.
        /// </summary>
        private static void DrawBrushAndPen(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, ElementDrawFragmentContext2D.SafePolyline safePolyline)
        {
            Rect2D polylineBounds = safePolyline.Bounds;
            Vector2 center = polylineBounds.Center;
            Vector2? translation = context.GetSuitableTranslation(center);
            DrawRestrictionDirect3D112D drawRestrictionDirect3D112D = context.GetDrawRestriction(pen);
            ElementBrushAndPenDirect3D112D elementBrushAndPenDirect3D112D = context.CreateBrushAndPen(brush, pen, center, drawRestrictionDirect3D112D, translation);
            if (elementBrushAndPenDirect3D112D == null)
            {
                return;
            }
            // Returns early when CreateBrushAndPen gives null, in which case no transform is
            // pushed.
            using (elementBrushAndPenDirect3D112D)
            {
                if (translation.HasValue)
                {
                    context.PushTransform(-translation.Value);
                    safePolyline.Translate(translation.Value);
                }
                try
                {
                    context.DrawPolygon(elementBrushAndPenDirect3D112D, safePolyline.Polygon);
                }
                finally
                {
                    // Pops only when a transform was pushed, so the transform stack stays balanced
                    // even if DrawPolygon throws.
                    if (translation.HasValue)
                    {
                        context.PopTransform();
                    }
                }
            }
        }

        /// <summary>
        /// A null pen draws nothing here, and the brush is never used on this path.
        /// </summary>
        private static void DrawOutline(ElementDrawFragmentContextDirect3D112D context, ElementPenFragmentDirect3D112D pen, ElementDrawFragmentContext2D.SafePolyline safePolyline)
        {
            if (pen != null)
            {
                PolylineElementDrawFragmentDirect3D112D.DrawEdges(context, pen, safePolyline);
            }
        }

        internal static void DrawPolygonBrushAndPen(ElementDrawFragmentContextDirect3D112D context, ElementBrushFragmentDirect3D112D brush, ElementPenFragmentDirect3D112D pen, Polygon2D polygon)
        {
            ElementDrawFragmentContext2D.SafePolyline safePolyline = context.GetSafePolyline(polygon, pen);
            if (safePolyline == null)
            {
                return;
            }
            // Edges being set selects the outline-only path, and no fill is drawn.
            if (safePolyline.Edges != null)
            {
                DrawOutline(context, pen, safePolyline);
                return;
            }
            DrawBrushAndPen(context, brush, pen, safePolyline);
        }

        public override void Draw(ElementDrawFragmentContextDirect3D112D context)
        {
            // A null point array or fewer than two points draws nothing.
            Vector2[] points = _polygon.Points;
            if (points == null || points.Length < 2)
            {
                return;
            }
            // Without a matrix, the stored polygon itself is passed on rather than a copy.
            Polygon2D polygon2D = _polygon;
            if (_matrix.HasValue)
            {
                // Transform changes the polygon in place, so each call to Draw works on a
                // fresh copy of the stored polygon.
                polygon2D = _polygon.Clone();
                polygon2D.Transform(_matrix.Value);
            }
            DrawPolygonBrushAndPen(context, _brush, _pen, polygon2D);
        }
    }
}
