/*
 * Draws an area made of several closed loops through GDI, with an optional fill brush, an outline
 * pen and one pen per hole. Draw transforms a clone of the stored area and asks the context for a
 * translation around its rough center. DrawExtended then runs under that pushed transform, with
 * the returned offset passed where path building expects its matrix argument. DrawExtended creates
 * the GDI brush and pens, builds one GraphicsPath per loop when the size is safe, fills their
 * combination, strokes the first loop with the main pen and each later loop with a hole pen. Each
 * brush, pen and path it creates is disposed in finally blocks, and each fill or stroke sits
 * inside its own BeginEraser/EndEraser pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class HoledPolyCurveAreaElementDrawFragmentGdi2D
        : ElementDrawFragmentGdi2D
    {
        private readonly ElementBrushFragmentGdi2D brush;
        private readonly ElementPenFragmentGdi2D pen;
        /// <summary>
        /// Entry i strokes loop i + 1, because DrawExtended strokes loop 0 with the main pen; when
        /// the array is null, the main pen strokes every loop instead.
        /// </summary>
        private readonly ElementPenFragmentGdi2D[] holePens;
        /// <summary>
        /// Applied to a clone of the area in Draw; it is not the value passed as matrix to the
        /// path-building helpers.
        /// </summary>
        private readonly Matrix2D? matrix;
        private readonly HoledPolyCurveArea2D holedPolyCurveArea;

        public HoledPolyCurveAreaElementDrawFragmentGdi2D(
            ElementBrushFragmentGdi2D brush,
            ElementPenFragmentGdi2D pen,
            ElementPenFragmentGdi2D[] holePens,
            Matrix2D? matrix,
            HoledPolyCurveArea2D holedPolyCurveArea)
        {
            this.brush = brush;
            this.pen = pen;
            // Array.Clone copies the array itself, so later changes to entries of the caller's
            // array do not change which pens are used.
            this.holePens = holePens != null ? (ElementPenFragmentGdi2D[])holePens.Clone() : null;
            this.matrix = matrix;
            this.holedPolyCurveArea = holedPolyCurveArea.Clone();
        }


        /// <summary>
        /// Only the brush is consulted; pens are created per draw, and the result is true when
        /// there is no brush.
        /// </summary>
        public override bool KeepResources()
        {
            Boolean b = true;
            if (brush != null)
                b &= brush.KeepResources();
            return b;
        }

        public override void UnkeepResources()
        {
            if (brush != null)
                brush.UnkeepResources();
        }
        /// <summary>
        /// One path per loop, in Loops order, so path index i matches loop index i in DrawExtended.
        /// </summary>
        private static GraphicsPath[] CalculateLoopPaths(HoledPolyCurveArea2D holedPolyCurveArea, Vector2? matrix)
            => holedPolyCurveArea.Loops.Select((p) => PolyCurveElementDrawFragmentGdi2D.BuildPath(p.Points, true, matrix)).ToArray();
        /// <summary>
        /// AddPath with connect false keeps each loop a separate figure, so no segment joins the
        /// end of one loop to the start of the next. DrawExtended calls this only under the same
        /// condition that built curPaths, so the array is never null here.
        /// </summary>
        private GraphicsPath CalculateSumPath(GraphicsPath[] curLoopPaths)
        {
            GraphicsPath sumPath = new GraphicsPath();
            foreach (GraphicsPath curLoopPath in curLoopPaths)
            {
                if (curLoopPath != null)
                    sumPath.AddPath(curLoopPath, false);
            }
            return sumPath;
        }
        private static void DrawBrush(
            ElementDrawFragmentContextGdi2D context,
            ElementBrushGdi2D brush,
            GraphicsPath path)
        {
            Debug.Assert(context.Graphics != null);

            // The combined path is null when the size is not safe, so nothing is filled at that
            // size.
            if (path != null)
            {
                brush.Draw(context, path);
            }
        }
        /// <summary>
        /// Strokes all loops with the main pen. The areas argument is null when DrawExtended used
        /// paths, but that only happens when sumPath exists and the pen has no caps dash style, so
        /// areas is not read then.
        /// </summary>
        private static void DrawLoopPen(
            ElementDrawFragmentContextGdi2D context,
            ElementPenFragmentGdi2D fragment,
            ElementPenGdi2D curPen,
            IEnumerable<PolyCurveArea2D> areas,
            Boolean safeSize,
            GraphicsPath sumPath,
            Vector2? matrix)
        {
            Debug.Assert(context.Graphics != null);

            // At an unsafe size each loop's edges go through the clipped edge drawer.
            if (safeSize)
            {
                if (sumPath != null)
                {
                    // A caps dash style is drawn edge by edge; otherwise the whole combined path
                    // is stroked in one call.
                    if (context.CapsDashStyle(fragment))
                    {
                        foreach (PolyCurveArea2D curCurveArea in areas)
                        {
                            PolyCurveElementDrawFragmentGdi2D.DrawEdges(context, fragment, curPen, curCurveArea.Edges, matrix);
                        }
                    }
                    else
                    {
                        curPen.Draw(context, sumPath);
                    }
                }
                else
                {
                    foreach (PolyCurveArea2D curCurveArea in areas)
                    {
                        PolyCurveElementDrawFragmentGdi2D.DrawEdges(context, fragment, curPen, curCurveArea.Edges, matrix);
                    }
                }
            }
            else
            {
                foreach (PolyCurveArea2D curCurveArea in areas)
                {
                    PolyCurveElementDrawFragmentGdi2D.DrawClippedEdges(context, fragment, curPen, curCurveArea.Edges, matrix);
                }
            }
        }
        /// <summary>
        /// Strokes a single loop. The area is null only when a path is given and no fragment has a
        /// caps dash style, so Value is read only where an area was supplied.
        /// </summary>
        private static void DrawLoopPen(
            ElementDrawFragmentContextGdi2D context,
            ElementPenFragmentGdi2D fragment,
            ElementPenGdi2D curPen,
            PolyCurveArea2D? area,
            Boolean safeSize,
            GraphicsPath sumPath,
            Vector2? matrix)
        {
            Debug.Assert(context.Graphics != null);

            if (!safeSize)
            {
                PolyCurveArea2D curCurveArea = area.Value;

                PolyCurveElementDrawFragmentGdi2D.DrawClippedEdges(context, fragment, curPen, curCurveArea.Edges, matrix);
            }
            else
            {
                if (sumPath == null || context.CapsDashStyle(fragment))
                {
                    PolyCurveArea2D curCurveArea = area.Value;

                    PolyCurveElementDrawFragmentGdi2D.DrawEdges(context, fragment, curPen, curCurveArea.Edges, matrix);
                }
                else
                {
                    curPen.Draw(context, sumPath);
                }
            }
        }

        private void DrawExtended(
            ElementDrawFragmentContextGdi2D context,
            HoledPolyCurveArea2D holedPolyCurveArea,
            Vector2 reference,
            Vector2 size,
            Vector2? matrix)
        {
            // The restriction depends on the rough size of the area.
            DrawRestrictionGdi2D drawRestriction = context.GetDrawRestriction(size);
            // Clears the no-draw flag from the size-based restriction, so outline and hole pens are
            // still created when the context would restrict pens at this size.
            drawRestriction &= ~DrawRestrictionGdi2D.NoDraw;
            ElementBrushAndPenGdi2D brushAndPen = context.CreateBrushAndPen(this.brush, this.pen, reference, drawRestriction, matrix);

            // Hole pens share the restriction, and any entry may be null, for example when the
            // context declines to create that pen.
            ElementPenGdi2D[] curHolePens = null;
            if (this.holePens != null)
            {
                curHolePens = this.holePens.Select((ElementPenFragmentGdi2D curHolePenFragment) =>
                    { return context.CreatePen(curHolePenFragment, drawRestriction); })
                    .ToArray();
            }

            try
            {
                // 描画不要時復帰
                if (brushAndPen == null &&
                    (curHolePens == null || curHolePens.All((curPen) => curPen == null)))
                {
                    return;
                }

                Boolean hasBrush = brushAndPen != null && brushAndPen.Brush != null;
                Boolean hasPen = brushAndPen != null && brushAndPen.Pen != null;
                // True when the main pen or any hole pen fragment has a caps dash style; that one
                // flag switches every loop from paths to edge drawing.
                Boolean capsDashStyle = context.CapsDashStyle(pen);
                if (!capsDashStyle && this.holePens != null)
                {
                    capsDashStyle = this.holePens.Any((curHolePenFragment) => context.CapsDashStyle(curHolePenFragment));
                }

                GraphicsPath sumPath = null;
                GraphicsPath[] curPaths = null;
                try
                {
                    Boolean safeSize = context.IsSafeSize(size);
                    PolyCurveArea2D[] loops = null;
                    Int32 loopsCount;
                    // Paths are built when the size is safe and they will be filled or stroked
                    // directly.
                    if (safeSize && (hasBrush || !capsDashStyle))
                    {
                        curPaths = HoledPolyCurveAreaElementDrawFragmentGdi2D.CalculateLoopPaths(holedPolyCurveArea, matrix);
                    }
                    // For example, a safe size with no caps dash style sets loopsCount from the
                    // paths; otherwise it comes from the loops array.
                    Boolean usePaths = safeSize && !capsDashStyle;
                    if (usePaths)
                    {
                        loopsCount = curPaths.Length;
                    }
                    else
                    {
                        loops = holedPolyCurveArea.Loops.ToArray();
                        loopsCount = loops.Length;
                    }

                    // The fill runs when there is a brush, and this block also strokes the outline
                    // when there are no hole pens. sumPath is built only here.
                    if (hasBrush || curHolePens == null)
                    {
                        if (safeSize && (hasBrush || !capsDashStyle))
                        {
                            sumPath = this.CalculateSumPath(curPaths);
                        }
                        if (hasBrush)
                        {
                            context.BeginEraser(brush.IsEraser);
                            try
                            {
                                DrawBrush(context, brushAndPen.Brush, sumPath);
                            }
                            finally { context.EndEraser(); }
                        }
                        // With no hole pens, the main pen strokes every loop, either as the
                        // combined path or edge by edge.
                        if (hasPen && curHolePens == null)
                        {
                            context.BeginEraser(pen.IsEraser);
                            try
                            {
                                DrawLoopPen(context, pen, brushAndPen.Pen, loops, safeSize, sumPath, matrix);
                            }
                            finally { context.EndEraser(); }
                        }
                    }

                    //Draw holes
                    if (curHolePens != null)
                    {
                        PolyCurveArea2D? curBound;
                        GraphicsPath curPath;
                        // With hole pens, the main pen strokes only loop 0.
                        if (hasPen && loopsCount >= 1)
                        {
                            if (usePaths)
                            {
                                curBound = null;
                                curPath = curPaths[0];
                            }
                            else
                            {
                                curBound = loops[0];
                                curPath = null;
                            }
                            if (curBound.HasValue || curPath != null)
                            {
                                context.BeginEraser(pen.IsEraser);
                                try
                                {
                                    DrawLoopPen(context, pen, brushAndPen.Pen, curBound, safeSize, curPath, matrix);
                                }
                                finally { context.EndEraser(); }
                            }
                        }

                        ElementPenGdi2D curPen;
                        Int32 i, iPre;
                        // Loops from index 1 are holes. For example, with 3 loops and one hole
                        // pen, loop 1 uses hole pen 0, and loop 2 gives iPre 1, which ends the
                        // loop, so it is not stroked.
                        for (i = 1; i < loopsCount; i++)
                        {
                            if (usePaths)
                            {
                                curBound = null;
                                curPath = curPaths[i];
                            }
                            else
                            {
                                curBound = loops[i];
                                curPath = null;
                            }
                            if (!curBound.HasValue && curPath == null)
                                continue;

                            iPre = i - 1;
                            // Hole pens run out before the loops do, so the remaining holes get no
                            // stroke.
                            if (iPre >= curHolePens.Length)
                                break;
                            curPen = curHolePens[iPre];
                            // A null hole pen skips only that hole.
                            if (curPen == null)
                                continue;

                            // Holes use their own pen's fragment for the eraser flag and the dash
                            // style, and the stroke itself also comes from the hole's own pen.
                            context.BeginEraser(this.holePens[iPre].IsEraser);
                            try
                            {
                                DrawLoopPen(context, this.holePens[iPre], curPen, curBound, safeSize, curPath, matrix);
                            }
                            finally { context.EndEraser(); }
                        }
                    }
                }
                finally
                {
                    // Paths are disposed here, whether drawing finished or threw.
                    if (sumPath != null)
                        sumPath.Dispose();
                    if (curPaths != null)
                    {
                        foreach (GraphicsPath curLoopPath in curPaths)
                        {
                            if (curLoopPath != null)
                                curLoopPath.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // Runs even after the early return, so created pens and the brush are always
                // released.
                if (brushAndPen != null)
                    brushAndPen.Dispose();
                if (curHolePens != null)
                {
                    foreach (ElementPenGdi2D curHolePen in curHolePens)
                    {
                        if (curHolePen != null)
                            curHolePen.Dispose();
                    }
                }
            }
        }
        public override void Draw(ElementDrawFragmentContextGdi2D context)
        {
            PolyCurvePoint2D[] list = this.holedPolyCurveArea.Frame.Points;

            // A frame with fewer than 2 points draws nothing, holes included.
            if (list == null || list.Length < 2)
            {
                return;
            }

            // The transform is applied to a clone, not to the stored field.
            HoledPolyCurveArea2D areaToDraw = this.holedPolyCurveArea.Clone();
            if (matrix.HasValue)
            {
                areaToDraw.Transform(matrix.Value);
            }

            // bounds variables calculate
            Rect2D roughBounds = areaToDraw.RoughBounds;
            Vector2 roughCenter =  roughBounds.Center;
            Vector2 roughSize = roughBounds.Size;

            Vector2 offset;
            // When a translation is returned, it is pushed on the context and the offset is passed
            // down to path and edge building.
            Matrix2D? translationToTransform = context.GetSuitableTranslation(roughCenter, out offset);

            // Draw Method
            if (translationToTransform.HasValue)
            {
                context.PushTransform(translationToTransform.Value);
                try
                {
                    DrawExtended(context, areaToDraw, roughCenter, roughSize, offset);
                }
                finally
                {
                    context.PopTransform();
                }
            }
            else
            {
                // Without a suitable translation, no offset is passed.
                DrawExtended(context, areaToDraw, roughCenter, roughSize, default(Vector2?));
            }
        }
    }
}
