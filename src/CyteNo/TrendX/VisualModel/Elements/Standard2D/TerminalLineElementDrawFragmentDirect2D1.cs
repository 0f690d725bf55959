/*
 * Draws up to two line segments plus a terminal shape at each of two points through Direct2D. Draw
 * first resolves the lines through the context and asks the base class how each terminal looks. It
 * picks an origin, may shift every coordinate to suit it, and draws the lines inside a clip layer
 * built from the terminals. It then fills and strokes the terminal geometries. The matching
 * transform pop, layer pop and geometry disposal all sit in finally blocks. All fields are
 * readonly and set once, so each instance is an immutable snapshot that Draw can replay.
 */
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
    public sealed class TerminalLineElementDrawFragmentDirect2D1 :
        TerminalElementDrawFragmentDirect2D1
    {
        /// <summary>
        /// Serves as the line pen, the source of the terminal appearance and, cast to
        /// ElementPenFragment2D, the thickness used for the clip geometry.
        /// </summary>
        private readonly ElementPenFragmentDirect2D1 thePen;

        /// <summary>
        /// Either line may be null. Draw still runs with both absent as long as one terminal yields
        /// an outline.
        /// </summary>
        private readonly Line2D? theLine0;
        private readonly Line2D? theLine1;
        /// <summary>
        /// The type goes only to GetAppearance, while size and angle go to
        /// CreateTransformedGeometry to place the outline at its point.
        /// </summary>
        private readonly TerminalType theTerm0Type;
        private readonly TerminalType theTerm1Type;
        private readonly Vector2 theTerm0Point;
        private readonly Vector2 theTerm1Point;
        private readonly double theTerm0Size;
        private readonly double theTerm1Size;
        private readonly double theTerm0Angle;
        private readonly double theTerm1Angle;

        public TerminalLineElementDrawFragmentDirect2D1(
            ElementPenFragmentDirect2D1 pen,
            Line2D? line0, Line2D? line1,
            TerminalType term0Type, Vector2 term0Point,
            double term0Size, double term0Angle,
            TerminalType term1Type, Vector2 term1Point,
            double term1Size, double term1Angle)
        {
            // 内部変数初期化
            this.thePen = pen;

            this.theLine0 = line0;
            this.theLine1 = line1;
            this.theTerm0Type = term0Type;
            this.theTerm1Type = term1Type;
            this.theTerm0Point = term0Point;
            this.theTerm1Point = term1Point;
            this.theTerm0Size = term0Size;
            this.theTerm1Size = term1Size;
            this.theTerm0Angle = term0Angle;
            this.theTerm1Angle = term1Angle;
        }

        /// <summary>
        /// Each line that is present is drawn with snapping and each null one is skipped, so
        /// passing two nulls draws nothing.
        /// </summary>
        private static void DrawLine(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenDirect2D1 pen,
            Line2D? line0, Line2D? line1)
        {
            if (line0.HasValue)
            {
                LineElementDrawFragmentDirect2D1.DrawLineSnapped(
                    context, pen, line0.Value);
            }

            if (line1.HasValue)
            {
                LineElementDrawFragmentDirect2D1.DrawLineSnapped(
                    context, pen, line1.Value);
            }
        }

        public override void Draw(
            ElementDrawFragmentContextDirect2D1 context)
        {
            // The result stays nullable, so a missing line is still missing after GetSafeLine is
            // applied with the pen.
            var line0 = this.theLine0.HasValue
                ? context.GetSafeLine(this.theLine0.Value, this.thePen)
                : (Line2D?)null;
            var line1 = this.theLine1.HasValue
                ? context.GetSafeLine(this.theLine1.Value, this.thePen)
                : (Line2D?)null;

            // These are struct copies that are shifted below even when absent. They are read only
            // where the matching nullable has a value.
            var safeLine0 = line0.GetValueOrDefault();
            var safeLine1 = line1.GetValueOrDefault();

            bool term0IsClipped;
            bool term0IsFilled;
            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry term0Outline;

            TerminalElementDrawFragmentDirect2D1.GetAppearance(
                context, this.thePen, this.theTerm0Type, this.theTerm0Point,
                this.theTerm0Size,
                out term0IsClipped, out term0IsFilled, out term0Outline);

            bool term1IsClipped;
            bool term1IsFilled;
            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry term1Outline;

            TerminalElementDrawFragmentDirect2D1.GetAppearance(
                context, this.thePen, this.theTerm1Type, this.theTerm1Point,
                this.theTerm1Size,
                out term1IsClipped, out term1IsFilled, out term1Outline);

            var term0Point = this.theTerm0Point;
            var term1Point = this.theTerm1Point;

            // Origin priority is term0 point, term1 point, line0 centre, line1 centre. For
            // example, if term0 has no outline and term1 has one, the origin is term1Point.
            Vector2 origin;

            if (term0Outline != null)
            {
                origin = term0Point;
            }
            else if (term1Outline != null)
            {
                origin = term1Point;
            }
            else if (line0.HasValue)
            {
                origin = safeLine0.Center;
            }
            else if (line1.HasValue)
            {
                origin = safeLine1.Center;
            }
            else
            {
                // With no outline and no line there is nothing to draw, so Draw returns before any
                // pen, transform or layer is created.
                return;
            }

            // This is the union of the rough bounds of the lines that are present, and it stays
            // null when only terminals exist.
            Rect2D? bounds = null;

            if (line0.HasValue && line1.HasValue)
            {
                bounds = Rect2D.Unite(
                    safeLine0.RoughBounds, safeLine1.RoughBounds);
            }
            else if (line0.HasValue)
            {
                bounds = safeLine0.RoughBounds;
            }
            else if (line1.HasValue)
            {
                bounds = safeLine1.RoughBounds;
            }

            // 描画制限
            var lineRestriction =
                context.GetDrawRestriction(this.thePen);

            // 線ペン
            var lineDrawing = context.CreatePen(
                this.thePen, lineRestriction);

            // CreatePen can give null, and returning here leaves nothing pushed that would need
            // undoing.
            if (lineDrawing == null)
            {
                return;
            }

            using (lineDrawing)
            {
                // A translation, when returned, is pushed negated onto the transform while every
                // point and the bounds are shifted by it. The outer finally pops it only in that
                // case.
                var translation = context.GetSuitableTranslation(origin);

                if (translation.HasValue)
                {
                    context.PushTransform(-translation.Value);

                    safeLine0.Origin = safeLine0.Origin + translation.Value;
                    safeLine1.Origin = safeLine1.Origin + translation.Value;
                    term0Point += translation.Value;
                    term1Point += translation.Value;

                    if (bounds.HasValue)
                    {
                        // Rect2D is a struct inside a nullable, so the value is copied, moved and
                        // stored back.
                        var movedBounds = bounds.Value;
                        movedBounds.Origin = movedBounds.Origin + translation.Value;
                        bounds = movedBounds;
                    }
                }

                try
                {
                    var renderTarget = context.D2dRenderTarget;

                    // These start as null so the finally disposes only what was created. If
                    // building term1's geometry throws, term0's is still released.
                    Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry term0Geometry = null;
                    Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry term1Geometry = null;
                    Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry clipGeometry = null;

                    try
                    {
                        // Outlines can be null, and later null checks on these geometries keep
                        // absent terminals from being stroked.
                        term0Geometry = TerminalElementDrawFragmentDirect2D1.CreateTransformedGeometry(
                            context, term0Outline, term0Point,
                            this.theTerm0Size, this.theTerm0Angle);
                        term1Geometry = TerminalElementDrawFragmentDirect2D1.CreateTransformedGeometry(
                            context, term1Outline, term1Point,
                            this.theTerm1Size, this.theTerm1Angle);
                        // Only terminals whose clipped flag is set take part, together with the
                        // line bounds and pen thickness. The clip limits the lines only, because
                        // terminals are drawn after the layer is popped.
                        clipGeometry = TerminalElementDrawFragmentDirect2D1.CreateClipGeometry(
                            context, bounds,
                            ((ElementPenFragment2D)this.thePen).Thickness,
                            term0IsClipped, term0Geometry,
                            term1IsClipped, term1Geometry);

                        TerminalElementDrawFragmentDirect2D1.PushClipLayer(
                            context, clipGeometry);

                        try
                        {
                            // 外線
                            DrawLine(
                                context, lineDrawing,
                                line0.HasValue ? (Line2D?)safeLine0 : null,
                                line1.HasValue ? (Line2D?)safeLine1 : null);
                        }
                        finally
                        {
                            // Popping in finally keeps layer pushes balanced when line drawing
                            // throws.
                            TerminalElementDrawFragmentDirect2D1.PopClipLayer(
                                context, clipGeometry);
                        }

                        // 塗りつぶし
                        if (term0IsFilled || term1IsFilled)
                        {
                            // The brush is nullable. When it is missing, fills are skipped but the
                            // outlines below are still stroked.
                            var foregroundBrush =
                                lineDrawing.GetForegroundBrush(context);

                            if (foregroundBrush != null)
                            {
                                var brush = foregroundBrush.Value;

                                if (term0IsFilled)
                                {
                                    // Filling comes before stroking, so the outline is drawn over
                                    // the fill.
                                    renderTarget.FillGeometry(term0Geometry, brush);
                                }

                                if (term1IsFilled)
                                {
                                    renderTarget.FillGeometry(term1Geometry, brush);
                                }
                            }
                        }

                        // Each terminal is stroked with DrawSolid rather than through DrawLine,
                        // whether or not it is filled or clipped.
                        if (term0Geometry != null)
                        {
                            lineDrawing.DrawSolid(context, term0Geometry);
                        }

                        if (term1Geometry != null)
                        {
                            lineDrawing.DrawSolid(context, term1Geometry);
                        }
                    }
                    finally
                    {
                        // Geometries are disposed here on both normal exit and exception. The clip
                        // geometry is released only after its layer was popped.
                        if (term0Geometry != null)
                        {
                            term0Geometry.Dispose();
                        }

                        if (term1Geometry != null)
                        {
                            term1Geometry.Dispose();
                        }

                        if (clipGeometry != null)
                        {
                            clipGeometry.Dispose();
                        }
                    }
                }
                finally
                {
                    // This undoes the PushTransform above and only when a translation was applied,
                    // leaving the context transform as Draw found it.
                    if (translation.HasValue)
                    {
                        context.PopTransform();
                    }
                }
            }
        }
    }
}
