/*
 * Draws a polygon shape through GDI+ with an optional fill brush and an optional outline pen. Draw
 * works on a transformed copy of the stored polygon and passes it to DrawPolygon, which asks the
 * context for a safe polyline and may push a translation transform. The private Draw then builds
 * the brush and pen, converts the points, and fills before stroking, with each pass inside its own
 * eraser scope. When the safe polyline comes back as a list of separate edges, only the stroke is
 * drawn, one line per edge. PolygonFillState and PolygonPathState carry the graphics, points and
 * path into the delegates that the brush calls back.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.Graphics.Gdi;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class PolygonElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
    {
        private readonly ElementBrushFragmentGdi2D brush;

        private readonly ElementPenFragmentGdi2D pen;

        private readonly Matrix2D? matrix;

        private readonly Polygon2D polygon;

        /// <summary>
        /// Returns true when there is no brush; otherwise it returns the brush fragment's answer.
        /// The pen fragment is not consulted.
        /// </summary>
        public override bool KeepResources()
        {
            bool flag = true;

            if (brush != null)
            {
                flag &= brush.KeepResources();
            }

            return flag;
        }

        public override void UnkeepResources()
        {
            if (brush != null)
            {
                brush.UnkeepResources();
            }
        }

        /// <summary>
        /// Fills only when the safe polyline has no edge list and at least three points are given,
        /// so a polygon with fewer than three points or an edge-only result gets no fill. The brush
        /// decides whether it needs the path (through BuildPath) or a direct polygon fill (through
        /// FillPolygon).
        /// </summary>
        private static void DrawFillGeometry(ElementDrawFragmentContextGdi2D context, ElementBrushGdi2D elementBrush, ElementDrawFragmentContext2D.SafePolyline safePolyline, PointF[] points)
        {
            PolygonElementDrawFragmentGdi2D.PolygonFillState fillState = new PolygonElementDrawFragmentGdi2D.PolygonFillState();
            fillState.points = points;

            if (fillState.points != null && fillState.points.Length >= 3)
            {
                fillState.graphics = context.Graphics;

                if (safePolyline.Edges == null)
                {
                    // The path is created lazily inside BuildPath, so it stays null if the brush
                    // never asks for geometry.
                    PolygonElementDrawFragmentGdi2D.PolygonPathState pathState = new PolygonElementDrawFragmentGdi2D.PolygonPathState();
                    pathState.fillState = fillState;
                    pathState.path = null;

                    try
                    {
                        ElementBrushGdi2D.GetGeometry getGeometry = new ElementBrushGdi2D.GetGeometry(pathState.BuildPath);
                        ElementBrushGdi2D.FillGeometry fillGeometry = new ElementBrushGdi2D.FillGeometry(fillState.FillPolygon);

                        elementBrush.Draw(context, getGeometry, fillGeometry);
                    }
                    finally
                    {
                        // Disposes the path only if BuildPath ran, and also when Draw throws.
                        pathState.path?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// With converted points, the whole closed outline is drawn in one call. Without them, the
        /// edges of the safe polyline are stroked one at a time through the shared line drawer.
        /// </summary>
        private static void DrawStroke(ElementDrawFragmentContextGdi2D context, ElementPenGdi2D elementPen, ElementDrawFragmentContext2D.SafePolyline safePolyline, PointF[] points)
        {
            if (points != null)
            {
                elementPen.DrawPolyline(context, points, true, true);
            }
            else
            {
                Line2D[] edges = safePolyline.Edges;

                for (int index = 0; index < edges.Length; index++)
                {
                    Line2D line2D = edges[index];
                    LineElementDrawFragmentGdi2D.DrawLine(context, elementPen, line2D);
                }
            }
        }

        /// <summary>
        /// The solid-pen restriction is cleared, so the pen keeps its dashes.
        /// </summary>
        private static void Draw(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brushFragment, ElementPenFragmentGdi2D penFragment, ElementDrawFragmentContext2D.SafePolyline safePolyline, Vector2 center, Vector2 size, Vector2? translation)
        {
            DrawRestrictionGdi2D restriction = context.GetDrawRestriction(size);
            restriction &= ~DrawRestrictionGdi2D.SolidPen;
            ElementBrushAndPenGdi2D elementBrushAndPenGdi2D = context.CreateBrushAndPen(brushFragment, penFragment, center, restriction, translation);
            // CreateBrushAndPen can return null, and then nothing is drawn; otherwise the using
            // block disposes the brush and pen after both passes.
            if (elementBrushAndPenGdi2D != null)
            {
                using (elementBrushAndPenGdi2D)
                {
                    if (translation.HasValue)
                    {
                        // Shifts the points by the same translation whose transform the caller
                        // pushed, so the two together leave the on-screen position unchanged.
                        safePolyline.Translate(translation.Value);
                    }

                    PointF[] points = null;

                    // Points are converted only for the whole-polygon case. For example, three
                    // vertices give a three-element PointF array that both the fill and the stroke
                    // reuse; an edge list leaves points null.
                    if (safePolyline.Edges == null)
                    {
                        Vector2[] safePoints = safePolyline.Polygon.Points;
                        points = safePoints.Select(point => GeometryConverter.ToGdi(point)).ToArray();
                    }

                    // The fill runs before the stroke, so the outline is painted on top of the
                    // fill.
                    if (elementBrushAndPenGdi2D.Brush != null)
                    {
                        context.BeginEraser(brushFragment.IsEraser);

                        try
                        {
                            PolygonElementDrawFragmentGdi2D.DrawFillGeometry(context, elementBrushAndPenGdi2D.Brush, safePolyline, points);
                        }
                        finally
                        {
                            // The finally block pairs every BeginEraser with an EndEraser, even
                            // when filling throws.
                            context.EndEraser();
                        }
                    }

                    if (elementBrushAndPenGdi2D.Pen != null)
                    {
                        context.BeginEraser(penFragment.IsEraser);
                        try
                        {
                            PolygonElementDrawFragmentGdi2D.DrawStroke(context, elementBrushAndPenGdi2D.Pen, safePolyline, points);
                        }
                        finally
                        {
                            context.EndEraser();
                        }
                    }
                }
            }
        }

        internal static void DrawPolygon(ElementDrawFragmentContextGdi2D context, ElementBrushFragmentGdi2D brushFragment, ElementPenFragmentGdi2D penFragment, Polygon2D shape)
        {
            // A null safe polyline means there is nothing to draw.
            ElementDrawFragmentContext2D.SafePolyline safePolyline = context.GetSafePolyline(shape, penFragment);

            if (safePolyline != null)
            {
                Rect2D bounds = safePolyline.Bounds;
                Vector2 center = bounds.Center;
                Vector2 size = bounds.Size;
                // When the context supplies a transform, it is pushed around drawing and popped in
                // finally, so the transform stack stays balanced if drawing throws.
                Matrix2D? transform = context.GetSuitableTranslation(center, out Vector2 translation);

                if (transform.HasValue)
                {
                    context.PushTransform(transform.Value);

                    try
                    {
                        PolygonElementDrawFragmentGdi2D.Draw(context, brushFragment, penFragment, safePolyline, center, size, translation);
                    }
                    finally
                    {
                        context.PopTransform();
                    }
                }
                else
                {
                    PolygonElementDrawFragmentGdi2D.Draw(context, brushFragment, penFragment, safePolyline, center, size, null);
                }
            }
        }

        public override void Draw(ElementDrawFragmentContextGdi2D context)
        {
            // The matrix is applied at draw time to a copy of the stored polygon.
            Polygon2D shape = matrix.HasValue ? polygon.Clone() : polygon;

            if (matrix.HasValue)
            {
                shape.Transform(matrix.Value);
            }

            PolygonElementDrawFragmentGdi2D.DrawPolygon(context, brush, pen, shape);
        }

        public PolygonElementDrawFragmentGdi2D(ElementBrushFragmentGdi2D brush, ElementPenFragmentGdi2D pen, Matrix2D? matrix, Polygon2D polygon)
        {
            this.brush = brush;
            this.pen = pen;
            this.matrix = matrix;
            // The constructor stores its own copy, so later changes to the caller's polygon do not
            // affect drawing.
            this.polygon = polygon.Clone();
        }

        /// <summary>
        /// Holds the graphics and points that the FillGeometry delegate needs when the brush calls
        /// it back.
        /// </summary>
        private sealed class PolygonFillState
        {
            public System.Drawing.Graphics graphics;

            public PointF[] points;

            public void FillPolygon(Brush fillBrush)
            {
                graphics.FillPolygon(fillBrush, points);
            }
        }

        private sealed class PolygonPathState
        {
            /// <summary>
            /// Kept as a field so DrawFillGeometry can dispose it after the brush has finished with
            /// it.
            /// </summary>
            public GraphicsPath path;

            public PolygonElementDrawFragmentGdi2D.PolygonFillState fillState;

            public GraphicsPath BuildPath()
            {
                path = new GraphicsPath();
                path.AddPolygon(fillState.points);
                return path;
            }
        }
    }
}
