/*
 * Fills and outlines a closed area bounded by curves with Direct2D, using a brush and a pen. Draw
 * copies the stored area, applies the optional matrix, and then chooses among three cases. If the
 * rough bounds fail the safe-size check, only the edges are stroked. If CapsDashStyle is false for
 * the pen, one combined brush-and-pen object fills and strokes a closed path geometry. Otherwise,
 * the fill is drawn with no pen and the edges are stroked afterwards. KeepResources and
 * UnkeepResources pass through to the brush only.
 */
using System;
using System.Drawing;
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
    public sealed class PolyCurveAreaElementDrawFragmentDirect2D1 :
        ElementDrawFragmentDirect2D1
    {
        private readonly ElementBrushFragmentDirect2D1 _brush;
        private readonly ElementPenFragmentDirect2D1 _pen;
        private readonly Matrix2D? _matrix;
        private readonly Math.Geometry2D.PolyCurveArea2D _polyCurveArea;

        public PolyCurveAreaElementDrawFragmentDirect2D1(
            ElementBrushFragmentDirect2D1 brush,
            ElementPenFragmentDirect2D1 pen,
            Matrix2D? matrix,
            Math.Geometry2D.PolyCurveArea2D polyCurveArea)
        {
            this._brush = brush;
            this._pen = pen;
            this._matrix = matrix;
            // The area is cloned so the fragment owns its geometry. Transforms and translations
            // below work on further copies of it.
            this._polyCurveArea = polyCurveArea.Clone();
        }

        public override bool KeepResources()
        {
            // Starts at true so that a fragment with no brush reports success. With a brush, the
            // result is whatever the brush's KeepResources returns.
            bool result = true;

            {
                if (this._brush != null)
                    result &= this._brush.KeepResources();
            }

            return result;
        }

        public override void UnkeepResources()
        {
            {
                if (this._brush != null)
                    this._brush.UnkeepResources();
            }
        }

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            Math.Geometry2D.PolyCurveArea2D polyCurveArea;
            Matrix2D? matrix;

            {
                // An area needs at least two points to bound anything. With fewer, or with a null
                // point array, Draw returns without drawing.
                if (this._polyCurveArea.Points == null || this._polyCurveArea.Points.Length < 2)
                    return;

                polyCurveArea = this._polyCurveArea.Clone();
                matrix = this._matrix;
            }

            // The transform is applied to a fresh copy, so it does not build up across repeated
            // Draw calls.
            if (matrix != null)
                polyCurveArea.Transform(matrix.Value);

            DrawPolyCurveAreaAsElementBackground(
                context, this._brush, this._pen, polyCurveArea);
        }

        private static void DrawPolyCurveAreaAsElementBackground(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 brush,
            ElementPenFragmentDirect2D1 pen, Math.Geometry2D.PolyCurveArea2D polyCurveArea)
        {
            // Order matters in the third case: the fill is drawn first with a null pen, so the
            // separately stroked edges land on top of it.
            if (!CanFill(context, polyCurveArea))
            {
                DrawPolyCurveAreaAsElementBackground(context, pen, polyCurveArea);
            }
            else if (!context.CapsDashStyle(pen))
            {
                DrawPolyCurveAreaWithBrushAndPen(context, brush, pen, polyCurveArea);
            }
            else
            {
                DrawPolyCurveAreaWithBrushAndPen(context, brush, null, polyCurveArea);
                DrawPolyCurveAreaAsElementBackground(context, pen, polyCurveArea);
            }
        }

        private static bool CanFill(ElementDrawFragmentContextDirect2D1 context,
            Math.Geometry2D.PolyCurveArea2D polyCurveArea)
        {
            Math.Geometry.Vector2 rect2DSize = polyCurveArea.RoughBounds.Size;

            return context.IsSafeSize(rect2DSize);
        }

        private static void DrawPolyCurveAreaAsElementBackground(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenFragmentDirect2D1 pen, Math.Geometry2D.PolyCurveArea2D polyCurve)
        {
            // A null pen means no outline. In the case where the area is not fillable, a null pen
            // leaves the area undrawn altogether.
            if (pen == null)
                return;

            PolyCurveElementDrawFragmentDirect2D1.DrawEdges(
                context, pen, polyCurve.Edges);
        }

        private static void DrawPolyCurveAreaWithBrushAndPen(
            ElementDrawFragmentContextDirect2D1 context,
            ElementBrushFragmentDirect2D1 brush, ElementPenFragmentDirect2D1 pen,
            Math.Geometry2D.PolyCurveArea2D polyCurve)
        {
            Math.Geometry.Vector2 center = polyCurve.RoughBounds.Center;

            // The translation is computed before the brush-and-pen object is created, because it
            // is passed into CreateBrushAndPen along with the center. The pen can be null here
            // when only the fill is wanted.
            Math.Geometry.Vector2? translation = context.GetSuitableTranslation(center);

            DrawRestrictionDirect2D1 drawRestriction = context.GetDrawRestriction(pen);

            {
                using (ElementBrushAndPenDirect2D1 brushAndPen
                    = context.CreateBrushAndPen(brush, pen, center, drawRestriction, translation))
                {
                    // The using block disposes the brush-and-pen object. A null result from the
                    // context skips drawing.
                    if (brushAndPen == null)
                        return;

                    if (translation != null)
                    {
                        // Pushing -translation while adding +translation to each position cancels
                        // out on screen. For example, a position (500, 500) with translation
                        // (-500, -500) becomes (0, 0) in the geometry and is drawn at (500, 500).
                        context.PushTransform(-translation.Value);

                        polyCurve = polyCurve.Clone();
                        for (int i = 0; i < polyCurve.Points.Length; ++i)
                        {
                            // Only Position is shifted here, on a copy, so the caller's area
                            // keeps its original points after this call.
                            polyCurve.Points[i].Position += translation.Value;
                        }
                    }

                    // The finally block keeps PopTransform paired with the earlier push even when
                    // drawing throws.
                    try
                    {
                        DrawPolyCurveAreaAsElementBackgroundCore(context, brushAndPen, polyCurve);
                    }
                    finally
                    {
                        if (translation != null)
                            context.PopTransform();
                    }
                }
            }
        }

        private static void DrawPolyCurveAreaAsElementBackgroundCore(
            Devices.Direct2D1.ElementDrawFragmentContextDirect2D1 context,
            Devices.Direct2D1.ElementBrushAndPenDirect2D1 elementBrushAndPen,
            Math.Geometry2D.PolyCurveArea2D polyCurveArea)
        {
            // The figure starts at the first point's position. AddSegments then adds the curve
            // segments from the full point array.
            Point2F start = Graphics.Direct2D1.GeometryConverter.ToDirect2D(polyCurveArea.Points[0].Position);

            using (PathGeometry pathGeometry
                = context.D2dFactory.CreatePathGeometry())
            {
                using (GeometrySink sink = pathGeometry.Open())
                {
                    // A filled figure with a closed end lets the brush fill the interior, and the
                    // stroke includes the closing edge back to the start point. The sink is closed
                    // before the geometry is drawn.
                    sink.BeginFigure(start, FigureBegin.Filled);
                    PolyCurveElementDrawFragmentDirect2D1.AddSegments(context, polyCurveArea.Points, true, sink);
                    sink.EndFigure(FigureEnd.Closed);
                    sink.Close();
                }

                elementBrushAndPen.Draw(context, pathGeometry);
            }
        }
    }
}
