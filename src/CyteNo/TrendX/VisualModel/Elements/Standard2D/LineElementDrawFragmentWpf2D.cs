/*
 * Draws one stored line segment on the WPF 2D device. Draw applies the optional matrix to a copy
 * of the line and lets the context replace the line with a safe one, drawing nothing when none is
 * returned. When the context supplies a translation for the line's center, Draw pushes that
 * transform, draws with the returned offset and pops the transform afterwards.
 */
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System.Windows;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed class LineElementDrawFragmentWpf2D
        : ElementDrawFragmentWpf2D
    {
        /// <summary>
        /// Clips the line to restrict when one is given and keeps only the first remaining piece,
        /// returning without drawing when nothing is left. The third pen argument is the negation
        /// of reversed, where DrawLine always passes true.
        /// </summary>
        internal static void ClipAndDrawLine(
            ElementDrawFragmentContextWpf2D context, Rect2D? restrict,
            ElementPenWpf2D pen, Line2D line, Vector2? offset, bool reversed)
        {
            if (restrict.HasValue)
            {
                var clipResult = Line2D.Clip(line, restrict.Value);

                if (clipResult.Remains.Count == 0)
                    return;

                line = clipResult.Remains[0];
            }

            if (offset.HasValue)
                line.Origin += offset.Value;

            pen.DrawLine(context, line, !reversed, null);
        }

        private void DrawLine(
            ElementDrawFragmentContextWpf2D context, Line2D line, Vector2? offset)
        {
            if (offset.HasValue)
                line.Origin += offset.Value;

            // The solid-pen restriction is masked out of the restriction the context suggests
            // for this size, so the pen keeps its dashes.
            var restriction =
                context.GetDrawRestriction(line.RoughBounds.Size)
                & ~DrawRestrictionWpf2D.SolidPen;

            // When CreatePen returns null for this restriction, the line is skipped without
            // drawing.
            var pen = context.CreatePen(this.pen, restriction);

            if (pen == null)
                return;

            pen.DrawLine(context, line, true, null);
        }
        public override void Draw(ElementDrawFragmentContextWpf2D context)
        {
            // Line2D is a value type, so transforming this local copy leaves the stored line
            // unchanged across repeated draws.
            Line2D line = this.line;
            Matrix2D? matrix = this.matrix;

            if (matrix.HasValue)
                line.Transform(matrix.Value);

            Line2D? safeLine = context.GetSafeLine(line, this.pen);

            if (!safeLine.HasValue)
                return;

            line = safeLine.Value;

            Vector2 offset;
            Matrix2D? translation = context.GetSuitableTranslation(line.Center, out offset);

            if (!(translation != null))
                this.DrawLine(context, line, (Vector2?)null);
            else
            {
                context.PushTransform(translation.Value);

                // The finally block keeps PushTransform and PopTransform balanced even when
                // drawing throws.
                try
                {
                    this.DrawLine(context, line, offset);
                }
                finally
                {
                    context.PopTransform();
                }
            }
        }
        private readonly ElementPenFragmentWpf2D pen;
        private readonly Matrix2D? matrix;
        private readonly Line2D line;
        public LineElementDrawFragmentWpf2D(
            ElementPenFragmentWpf2D pen, Matrix2D? matrix, Line2D line)
        {
            this.pen = pen;
            this.matrix = matrix;
            this.line = line;
        }
    }
}
