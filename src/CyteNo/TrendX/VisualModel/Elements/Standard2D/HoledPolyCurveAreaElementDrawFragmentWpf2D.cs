/*
 * Renders a filled area made of an outer loop and inner hole loops into a WPF drawing context. It
 * uses one brush for the fill, one pen for the outer loop and, optionally, a separate pen for each
 * hole. Draw transforms a copy of the stored area when a matrix is set, asks the context for a
 * translation around the area's rough bounds, and runs DrawCore inside that pushed transform.
 * DrawCore builds the WPF brush and pens, then chooses between WPF geometries and per-edge segment
 * drawing, depending on whether the size is safe and whether any pen caps its dash style. The fill
 * is drawn first through DrawHoleBrushCore, then the outlines through DrawHolePenBrushCore.
 */
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI2D;
using XMediaGeometry = System.Windows.Media.Geometry;
using XMediaGeometryGroup = System.Windows.Media.GeometryGroup;
using XMediaGeometryCollection = System.Windows.Media.GeometryCollection;
using XMediaDrawingContext = System.Windows.Media.DrawingContext;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class HoledPolyCurveAreaElementDrawFragmentWpf2D :
        ElementDrawFragmentWpf2D
    {
        private readonly ElementBrushFragmentWpf2D brush;
        private readonly ElementPenFragmentWpf2D pen;
        /// <summary>
        /// One pen per hole, in loop order: entry i strokes loop i + 1. When this is null, the main
        /// pen outlines every loop in the same pass as the fill.
        /// </summary>
        private readonly ElementPenFragmentWpf2D[] holePens;
        private readonly Matrix2D? matrix;
        private readonly HoledPolyCurveArea2D holedPolyCurveArea;

        public HoledPolyCurveAreaElementDrawFragmentWpf2D(
            ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen,
            ElementPenFragmentWpf2D[] holePens, Matrix2D? matrix,
            HoledPolyCurveArea2D holedPolyCurveArea)
        {
            this.brush = brush;
            this.pen = pen;
            // Clone on an array copies only the array, so later changes to the caller's array do
            // not change which pens are used, while the pen fragments themselves are shared.
            this.holePens = holePens == null ? null :
                (ElementPenFragmentWpf2D[])holePens.Clone();
            this.matrix = matrix;
            this.holedPolyCurveArea = holedPolyCurveArea.Clone();
        }

        private void DrawCore(
            ElementDrawFragmentContextWpf2D context, HoledPolyCurveArea2D area,
            Vector2 restrictionCenter, Vector2 restrictionSize,
            Vector2? rateLimit)
        {
            DrawRestrictionWpf2D drawRestriction =
                context.GetDrawRestriction(restrictionSize);
            // The no-draw restriction is cleared for this element, so the brush and pens are
            // created as if the size were not huge.
            drawRestriction &= ~DrawRestrictionWpf2D.NoDraw;

            ElementBrushAndPenWpf2D brushAndPen =
                context.CreateBrushAndPen(this.brush, this.pen,
                restrictionCenter, drawRestriction, rateLimit);

            ElementPenWpf2D[] holePens = null;
            if (this.holePens != null)
            {
                // Hole pens get the same restriction but not the center or rateLimit passed for
                // the main pen. A null result stays in place, and that hole is skipped later.
                holePens = this.holePens.Select(
                    (pen) => context.CreatePen(pen, drawRestriction)).ToArray();
            }

            // Nothing can be drawn when there is no brush-and-pen pair and either no hole pens
            // exist or all of them came back null. Past this check, a null holePens implies
            // brushAndPen is non-null.
            if (brushAndPen == null)
            {
                if (holePens == null)
                {
                    return;
                }

                if (holePens.All((pen) => pen == null))
                {
                    return;
                }
            }

            bool brushEnabled = brushAndPen != null && brushAndPen.Brush != null;
            bool penEnabled = brushAndPen != null && brushAndPen.Pen != null;

            // If any pen, main or hole, caps its dash style, the outlines of the whole element are
            // drawn edge by edge from the loops.
            bool capsDashStyle = context.CapsDashStyle(this.pen);
            if (!capsDashStyle && this.holePens != null)
            {
                capsDashStyle = this.holePens.Any(
                    (pen) => context.CapsDashStyle(pen));
            }

            bool isSafeSize = context.IsSafeSize(restrictionSize);
            PolyCurveArea2D[] areas = null;
            XMediaGeometry[] geometries = null;

            // With capped dashes and an enabled brush, both geometries (for the fill) and loops
            // (for the outlines) are prepared.
            if (isSafeSize && (brushEnabled || !capsDashStyle))
            {
                geometries = GetGeometries(area, rateLimit);
            }

            // useAreas is false only when the size is safe and no pen caps dashes, so geometries
            // was filled above and its length is the loop count.
            bool useAreas = !isSafeSize || capsDashStyle;
            int areaCount;
            if (useAreas)
            {
                areas = area.Loops.ToArray();
                areaCount = areas.Length;
            }
            else
            {
                areaCount = geometries.Length;
            }

            // isBack is true only when there are no hole pens. That single call then fills and
            // outlines all loops with the main pen, and the method returns right after.
            if (brushEnabled || holePens == null)
            {
                DrawHoleBrushCore(
                    context, this.pen, brushAndPen, holePens == null,
                    areas, geometries, rateLimit);
            }

            if (holePens == null)
            {
                return;
            }

            // 枠線は外側から描画
            if (penEnabled && areaCount >= 1)
            {
                // Loop index 0 is stroked with the main pen, and the holes follow with their own
                // pens.
                PolyCurveArea2D? outerArea = null;
                XMediaGeometry outerGeo = null;
                if (useAreas)
                {
                    outerArea = areas[0];
                }
                else
                {
                    outerGeo = geometries[0];
                }

                if (outerArea.HasValue || outerGeo != null)
                {
                    DrawHolePenBrushCore(
                        context, this.pen, brushAndPen.Pen,
                        outerArea, outerGeo, rateLimit);
                }
            }

            // Loop i uses holePens[i - 1]. For example, with 4 loops and 2 hole pens, loops 1 and
            // 2 get pens 0 and 1; at loop 3 the index 2 equals the array length, so the method
            // returns and that loop stays unstroked.
            for (int iArea = 1; iArea < areaCount; ++iArea)
            {
                PolyCurveArea2D? curArea = null;
                XMediaGeometry curGeo = null;
                if (useAreas)
                {
                    curArea = areas[iArea];
                }
                else
                {
                    curGeo = geometries[iArea];
                }

                if (!curArea.HasValue && curGeo == null)
                {
                    continue;
                }

                int penIndex = iArea - 1;
                if (penIndex >= holePens.Length)
                {
                    return;
                }

                ElementPenWpf2D curPen = holePens[penIndex];
                if (curPen != null)
                {
                    DrawHolePenBrushCore(
                        context, this.pen, curPen,
                        curArea, curGeo, rateLimit);
                }
            }
        }

        private static XMediaGeometry[] GetGeometries(
            HoledPolyCurveArea2D area,
            Vector2? rateLimit)
        {
            // The translation vector paired with the pushed matrix is added to every point of a
            // clone before conversion. For example, with rateLimit (5, -3), a point at (10, 10)
            // becomes (15, 7).
            if (rateLimit != null)
            {
                area = area.Clone();
                foreach (PolyCurveArea2D curArea in area.Loops)
                {
                    for (int iPoint = 0; iPoint < curArea.Points.Length; ++iPoint)
                    {
                        curArea.Points[iPoint].Position += rateLimit.Value;
                    }
                }
            }
            return area.GetWindowsGeometries().ToArray();
        }

        private static void DrawHoleBrushCore(
            ElementDrawFragmentContextWpf2D context,
            ElementPenFragmentWpf2D pen,
            ElementBrushAndPenWpf2D brush,
            bool isBack,
            IEnumerable<PolyCurveArea2D> areas,
            XMediaGeometry[] geos,
            Vector2? rateLimit)
        {
            XMediaDrawingContext drawContext = context.DrawingContext;

            // Geometries are missing when the size is unsafe, or when dashes are capped without a
            // fill. The fill is then skipped, and in the isBack pass only the clipped edges of
            // each loop are drawn.
            if (geos == null)
            {
                if (brush.Pen == null || !isBack)
                {
                    return;
                }

                foreach (PolyCurveArea2D area in areas)
                {
                    PolyCurveElementDrawFragmentWpf2D.DrawSegmentsClipped(
                        context, pen, brush.Pen, area.Edges, rateLimit);
                }
                return;
            }

            if (context.CapsDashStyle(pen))
            {
                if (brush.Brush != null)
                {
                    // A WPF GeometryGroup uses the even-odd fill rule by default, so the hole
                    // loops stay unfilled when all loops are merged into one group.
                    XMediaGeometryGroup mergeGeo = new XMediaGeometryGroup()
                    {
                        Children = new XMediaGeometryCollection(geos),
                    };
                    brush.Brush.Draw(context, new ElementBrushWpf2D.FillGeometry(
                        (xBrush) =>
                        {
                            drawContext.DrawGeometry(xBrush, null, mergeGeo);
                        }));
                }

                if (brush.Pen == null || !isBack)
                {
                    return;
                }

                // With capped dashes the pen never strokes the merged geometry. Each loop's edges
                // are drawn as segments instead, without the clipping used when geometries are
                // missing.
                foreach (PolyCurveArea2D area in areas)
                {
                    PolyCurveElementDrawFragmentWpf2D.DrawSegments(
                        context, pen, brush.Pen, area.Edges, rateLimit);
                }
                return;
            }

            XMediaGeometryGroup tempGeo = new XMediaGeometryGroup()
            {
                Children = new XMediaGeometryCollection(geos),
            };

            // Without hole pens, one DrawGeometry call both fills and strokes the merged group.
            // With hole pens, only the fill is drawn here, and DrawCore strokes each loop
            // afterwards.
            if (isBack)
            {
                brush.Draw(context, new ElementBrushAndPenWpf2D.DrawGeometry(
                    (xBrush, xPen) =>
                    {
                        drawContext.DrawGeometry(xBrush, xPen, tempGeo);
                    }));
                return;
            }

            if (brush.Brush == null)
            {
                return;
            }

            brush.Brush.Draw(context, new ElementBrushWpf2D.FillGeometry(
                (xBrush) =>
                {
                    drawContext.DrawGeometry(xBrush, null, tempGeo);
                }));
        }

        private static void DrawHolePenBrushCore(
            ElementDrawFragmentContextWpf2D context,
            ElementPenFragmentWpf2D penFragment,
            ElementPenWpf2D pen,
            PolyCurveArea2D? area,
            XMediaGeometry geo,
            Vector2? rateLimit)
        {
            XMediaDrawingContext drawContext = context.DrawingContext;

            // The geometry is stroked with a null brush so only the outline appears. Otherwise
            // area must have a value, which DrawCore checks before calling.
            if (geo != null)
            {
                ElementPenWpf2D.DrawGeometry draw = new ElementPenWpf2D.DrawGeometry((penName) =>
                    {
                        drawContext.DrawGeometry(null, penName, geo);
                    });
                pen.Draw(context, draw);
                return;
            }

            PolyCurveElementDrawFragmentWpf2D.DrawSegmentsClipped(
                context, penFragment, pen, area.Value.Edges, rateLimit);
        }

        public override void Draw(ElementDrawFragmentContextWpf2D context)
        {
            PolyCurvePoint2D[] points = holedPolyCurveArea.Frame.Points;
            // A frame with null points or fewer than two points draws nothing, holes included.
            if (points == null)
            {
                return;
            }

            if (points.Length < 2)
            {
                return;
            }

            HoledPolyCurveArea2D area = this.holedPolyCurveArea;
            Matrix2D? areaMatrix = this.matrix;
            // The matrix is applied to a clone instead of to the stored field.
            if (areaMatrix.HasValue)
            {
                area = area.Clone();
                area.Transform(areaMatrix.Value);
            }

            Rect2D restrictionRect = area.RoughBounds;
            Vector2 restrictionCenter = restrictionRect.Center;
            Vector2 restrictionSize = restrictionRect.Size;
            Vector2 translation;

            // When the context supplies a translation matrix, it stays pushed for the whole
            // DrawCore call, and the paired vector is passed down as rateLimit. The finally block
            // pops it even if drawing throws, which keeps the context's transform stack balanced.
            Matrix2D? translationMatrix = context.GetSuitableTranslation(
                restrictionCenter, out translation);

            if (translationMatrix.HasValue)
            {
                context.PushTransform(translationMatrix.Value);

                try
                {
                    this.DrawCore(context, area,
                        restrictionCenter, restrictionSize,
                        translation);
                }
                finally
                {
                    context.PopTransform();
                }
            }
            else
            {
                // Without a translation, rateLimit is null and GetGeometries converts the points
                // unchanged.
                this.DrawCore(context, area,
                    restrictionCenter, restrictionSize,
                    default(Vector2?));
            }
        }
    }
}
