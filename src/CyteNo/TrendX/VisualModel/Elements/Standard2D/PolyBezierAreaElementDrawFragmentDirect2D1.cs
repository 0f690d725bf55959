/*
 * Fills and outlines a closed area bounded by Bezier edges through Direct2D. Draw works on a fresh
 * clone of the stored area, returns when it has no points or fewer than three, and applies the
 * optional matrix. The size of the area's rough bounds then picks the route. If that size passes
 * the context's IsSafeSize check, the area is built as one closed, filled path geometry and drawn
 * with a combined brush and pen, possibly under a pushed translation. Otherwise only the edges are
 * stroked with the pen. Only the brush takes part in keeping resources.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.Graphics.Direct2D1;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
    using System.Linq;

    public sealed class PolyBezierAreaElementDrawFragmentDirect2D1 :
        ElementDrawFragmentDirect2D1
    {
        private readonly ElementBrushFragmentDirect2D1 brush;
        private readonly ElementPenFragmentDirect2D1 pen;
        private readonly Matrix2D? matrix;
        private readonly PolyBezierArea2D polyBezierArea;

        public PolyBezierAreaElementDrawFragmentDirect2D1(
            ElementBrushFragmentDirect2D1 brush,
            ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix,
            PolyBezierArea2D polyBezierArea)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            // A clone is kept so the caller's area stays unchanged; Draw transforms and translates
            // the points of a further copy made for each call.
            this.polyBezierArea = polyBezierArea.Clone();
        }

        /// <summary>
        /// True when there is no brush, otherwise the brush's own answer; the pen is not consulted.
        /// </summary>
        public override bool KeepResources()
        {
            var result = true;
            if (this.brush != null)
            {
                result &= this.brush.KeepResources();
            }
            return result;
        }

        /// <summary>
        /// Mirrors KeepResources: only the brush is released.
        /// </summary>
        public override void UnkeepResources()
        {
            if (this.brush != null)
            {
                this.brush.UnkeepResources();
            }
        }

        private static void DrawInternal(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushAndPenDirect2D1 sizedBrushAndPen,
            PolyBezierArea2D polyBezierArea)
        {
            // The figure starts at the first point and each edge becomes one Bezier segment;
            // Select is lazy, so the conversion runs when AddBeziers enumerates it.
            var startPoint = GeometryConverter.ToDirect2D(polyBezierArea.Points[0]);
            var bezierSegments = polyBezierArea.Edges.Select(edge => global::Direct2DGeometryExtensions.ToBezierSegment(edge));
            var d2dFactory = context.D2dFactory;
            using (
                var pathGeometry = d2dFactory.CreatePathGeometry())
            {
                using (var geometrySink = pathGeometry.Open())
                {
                    // Filled and Closed make the figure a closed region the brush can fill; the
                    // sink is closed before drawing, since Direct2D needs a path geometry's sink
                    // closed before the geometry is used.
                    geometrySink.BeginFigure(
                        startPoint,
                        FigureBegin.Filled);
                    geometrySink.AddBeziers(bezierSegments);
                    geometrySink.EndFigure(FigureEnd.Closed);
                    geometrySink.Close();
                }
                sizedBrushAndPen.Draw(context, pathGeometry);
            }
        }

        private static void DrawFilledInternal(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 sizedBrush,
            ElementPenFragmentDirect2D1 sizedPen,
            PolyBezierArea2D polyBezierArea)
        {
            // The center of the rough bounds is both the reference for the context's translation
            // and the point handed to CreateBrushAndPen.
            var point = polyBezierArea.RoughBounds.Center;
            var translation = context.GetSuitableTranslation(point);
            var drawRestriction = context.GetDrawRestriction(sizedPen);
            using (var brushAndPen =
                        context.CreateBrushAndPen(
                            sizedBrush,
                            sizedPen,
                            point,
                            drawRestriction,
                            translation))
            {
                // A null brush and pen draws nothing, and no transform has been pushed yet, so
                // nothing needs popping.
                if (brushAndPen == null)
                {
                    return;
                }
                if (translation != null)
                {
                    context.PushTransform(-translation.Value);
                    // Every point is shifted by the translation in place and the pushed
                    // -translation cancels it; a point (800, 10) with translation (-800, 0)
                    // becomes (0, 10) and is drawn where it was.
                    for (var i = 0;
                        i < polyBezierArea.Points.Length;
                        i++)
                    {
                        polyBezierArea.Points[i] += translation.Value;
                    }
                }
                // The finally block pairs the pop with the push even if drawing throws.
                try
                {
                    PolyBezierAreaElementDrawFragmentDirect2D1.DrawInternal(
                        context,
                        brushAndPen,
                        polyBezierArea);
                }
                finally
                {
                    if (translation != null)
                    {
                        context.PopTransform();
                    }
                }
            }
        }

        private static void DrawInternal(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 sizedPen,
            PolyBezierArea2D polyBezierArea)
        {
            // Without a pen this outline route draws nothing, as no brush is used here.
            if (sizedPen == null)
            {
                return;
            }
            PolyBezierElementDrawFragmentDirect2D1.DrawBezierSegments(
                context,
                sizedPen,
                polyBezierArea.Edges);
        }

        /// <summary>
        /// Returns whether the size of the rough bounds passes IsSafeSize; true selects the filled
        /// route in the method below.
        /// </summary>
        private static bool GetAreaSize(
            ElementDrawFragmentContextDirect2D1 context,
            PolyBezierArea2D polyBezierArea)
        {
            var size = polyBezierArea.RoughBounds.Size;
            return context.IsSafeSize(size);
        }

        private static void DrawInternal(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 sizedBrush,
            ElementPenFragmentDirect2D1 sizedPen,
            PolyBezierArea2D polyBezierArea)
        {
            // Areas whose rough size fails IsSafeSize lose their fill and keep only their stroked
            // edges.
            if (PolyBezierAreaElementDrawFragmentDirect2D1.GetAreaSize(context, polyBezierArea))
            {
                PolyBezierAreaElementDrawFragmentDirect2D1.DrawFilledInternal(
                    context,
                    sizedBrush,
                    sizedPen,
                    polyBezierArea);
            }
            else
            {
                PolyBezierAreaElementDrawFragmentDirect2D1.DrawInternal(
                    context,
                    sizedPen,
                    polyBezierArea);
            }
        }

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            var polyBezierArea = this.polyBezierArea.Clone();
            var points = polyBezierArea.Points;
            if (points == null)
            {
                return;
            }
            // Fewer than three points, like a null array, draws nothing; both checks run before
            // the matrix is applied.
            if (points.Length < 3)
            {
                return;
            }
            if (this.matrix != null)
            {
                var matrix = this.matrix;
                // The transform changes a per-draw copy in place, so the stored clone keeps its
                // original points.
                polyBezierArea.Transform(matrix.Value);
            }
            PolyBezierAreaElementDrawFragmentDirect2D1.DrawInternal(
                context,
                this.brush,
                this.pen,
                polyBezierArea);
        }
    }
}
