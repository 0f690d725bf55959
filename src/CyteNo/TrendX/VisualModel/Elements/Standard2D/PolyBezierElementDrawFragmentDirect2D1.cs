/*
 * Draws a stored poly-Bezier as an open, stroked curve with Direct2D, optionally through a matrix.
 * Draw copies the stored geometry and applies the matrix to that copy. It then chooses a path by
 * whether the rough bounds pass the context's safe-size check. The first path builds one hollow
 * path geometry and strokes it with a pen created by the context. The other path draws each Bezier
 * edge on its own and skips edges that fall outside the viewport clip rectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DXGI;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using DirectXColor = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.ColorF;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using ElementDrawFragmentContextDirect2D1 =
        CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawFragmentContextDirect2D1;
    public sealed class PolyBezierElementDrawFragmentDirect2D1 :
        ElementDrawFragmentDirect2D1
    {
        private readonly ElementPenFragmentDirect2D1 _pen;
        private readonly Matrix2D? _matrix;
        private readonly Math.Geometry2D.PolyBezier2D _polyBezier;

        public PolyBezierElementDrawFragmentDirect2D1(
            ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix,
            Math.Geometry2D.PolyBezier2D polyBezier)
        {
            this._pen = pen;
            this._matrix = matrix;
            // The constructor clones the curve, so later changes to the caller's object do not
            // reach this fragment. The pen and matrix are kept as given.
            this._polyBezier = polyBezier.Clone();
        }

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            Math.Geometry2D.PolyBezier2D polyBezier;
            Matrix2D? matrix;

            {
                // A curve with fewer than four points cannot hold even one cubic segment, which
                // needs a start point plus the three points of a Direct2D BezierSegment, so
                // nothing is drawn.
                if (this._polyBezier.Points == null || this._polyBezier.Points.Length < 4)
                    return;

                polyBezier = this._polyBezier.Clone();
                matrix = this._matrix;
            }

            // The transform is applied to a per-call copy, so the stored clone keeps its original
            // points across Draw calls.
            if (matrix != null)
                polyBezier.Transform(matrix.Value);

            DrawPolyBezierAsElementBackground(
                context, this._pen, polyBezier);
        }

        private static void DrawPolyBezierAsElementBackground(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen, Math.Geometry2D.PolyBezier2D polyBezier)
        {
            // Bounds that pass IsSafeSize are drawn as one path geometry. Larger curves fall back
            // to drawing edge by edge.
            if (CanFill(context, polyBezier))
                DrawPolyBezierAsElementBackgroundCore(context, pen, polyBezier);
            else
                DrawPoilyBezierOverviewAsElementBackground(context, pen, polyBezier);
        }

        private static bool CanFill(ElementDrawFragmentContextDirect2D1 context,
            Math.Geometry2D.PolyBezier2D polyBezier)
        {
            Math.Geometry.Vector2 rect2DSize = polyBezier.RoughBounds.Size;

            return context.IsSafeSize(rect2DSize);
        }

        private static void DrawPolyBezierAsElementBackgroundCore(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen, Math.Geometry2D.PolyBezier2D polyBezier)
        {
            DrawRestrictionDirect2D1 drawRestriction = context.GetDrawRestriction(pen);

            // The using block disposes the created pen after drawing. When CreatePen returns null,
            // nothing is drawn.
            using (ElementPenDirect2D1 elementPen = context.CreatePen(pen, drawRestriction))
            {
                if (elementPen == null)
                    return;

                Math.Geometry.Vector2 center = polyBezier.RoughBounds.Center;

                // When a translation is returned, the points are moved by +translation and the
                // pushed transform moves them by -translation. The two offsets cancel on screen.
                // For example, a point at (1000, 0) with translation (-1000, 0) is stored as (0,
                // 0) and drawn back at (1000, 0).
                Math.Geometry.Vector2? translation = context.GetSuitableTranslation(center);

                if (translation != null)
                {
                    context.PushTransform(-translation.Value);

                    // The points are shifted in place on the per-call copy, so the stored clone
                    // does not keep this offset after drawing.
                    for (int i = 0; i < polyBezier.Points.Length; ++i)
                    {
                        polyBezier.Points[i] += translation.Value;
                    }
                }

                // The finally block pops the transform only when one was pushed, so the push and
                // pop stay paired even if drawing throws.
                try
                {
                    DrawPolyBezierAsElementBackgroundCore(context, elementPen, polyBezier);
                }
                finally
                {
                    if (translation != null)
                        context.PopTransform();
                }
            }
        }

        private static void DrawPolyBezierAsElementBackgroundCore(
            Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context,
            Devices.Direct2D1.ElementPenDirect2D1 elementPen,
            Math.Geometry2D.PolyBezier2D polyBezier)
        {
            Point2F start = Graphics.Direct2D1.GeometryConverter.ToDirect2D(polyBezier.Points[0]);

            // Each edge is turned into a Direct2D BezierSegment. The sequence is lazy and is only
            // evaluated when AddBeziers reads it.
            IEnumerable<BezierSegment> beziers =
                polyBezier.Edges.Select(edge => Direct2DGeometryExtensions.ToBezierSegment(edge));

            using (PathGeometry pathGeometry
                = context.D2dFactory.CreatePathGeometry())
            {
                // A hollow, open figure gives a stroke-only curve with no fill and no closing
                // line. The sink must be closed before the geometry is drawn.
                using (GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(start, FigureBegin.Hollow);
                    sink.AddBeziers(beziers);
                    sink.EndFigure(FigureEnd.Open);
                    sink.Close();
                }

                elementPen.Draw(context, pathGeometry);
            }
        }

        /// <summary>
        /// Draws every edge separately through BezierElementDrawFragmentDirect2D1.DrawBezier. When
        /// the context returns a viewport clip rectangle for the pen, edges whose rough bounds miss
        /// it are skipped. A null rectangle draws all edges.
        /// </summary>
        internal static void DrawBezierSegments(
            Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context,
            Devices.Direct2D1.ElementPenFragmentDirect2D1 pen,
            IEnumerable<Math.Geometry2D.Bezier2D> edges)
        {
            Math.Geometry2D.Rect2D?
                viewportClipRect = context.GetViewportClipRect(pen);

            foreach (var edge in edges)
            {
                if (viewportClipRect != null)
                {
                    Math.Geometry2D.Rect2D bound = edge.RoughBounds;

                    if (!bound.IntersectsWith(viewportClipRect.Value))
                        continue;
                }

                BezierElementDrawFragmentDirect2D1.DrawBezier(context, pen, edge);
            }
        }

        /// <summary>
        /// This is the path for curves that fail the safe-size check: no path geometry or
        /// translation is used, only per-edge drawing with viewport culling.
        /// </summary>
        private static void DrawPoilyBezierOverviewAsElementBackground(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen,
            Math.Geometry2D.PolyBezier2D polyBezier)
        {
            DrawBezierSegments(
                context, pen, polyBezier.Edges);
        }
    }
}
