using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using System.Windows.Media;
using COLOR = System.UInt32;
using ELEMENT_BRUSH = CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementBrushDirect3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public sealed partial class TextElementDrawFragmentDirect3D112D
    {
        /// <summary>
        /// Draws the underline and the strikethrough of the font, as the GDI and Direct2D text
        /// fragments do, each as a band of the line's thickness in the text colour.
        /// </summary>
        private static void DrawDecorations(ElementDrawFragmentContextDirect3D112D context, COLOR color, Font font, GlyphTypeface glyphTypeface, RotatedRect2D textRect)
        {
            var linesSource = TextUtility.GetLinesSource(font, glyphTypeface, textRect);
            if (linesSource == null)
                return;
            using (ELEMENT_BRUSH brush = context.CreateSolidBrush(color))
            {
                if (brush == null)
                    return;
                if (linesSource.UnderlineIsEnabled)
                    FillLine(context, brush, linesSource.UnderlineLine, linesSource.UnderlineThickness);
                if (linesSource.StrikethroughIsEnabled)
                    FillLine(context, brush, linesSource.StrikethroughLine, linesSource.StrikethroughThickness);
            }
        }

        private static void FillLine(ElementDrawFragmentContextDirect3D112D context, ELEMENT_BRUSH brush, Line2D line, double thickness)
        {
            double angle = line.Vector.Angle;
            Vector2 normal = Vector2.PolarVector(1.0, angle + AngleType.Pi / 2.0);
            var band = new RotatedRect2D(line.Start - normal * (thickness / 2.0), new Vector2(line.Vector.Length, thickness), angle);
            context.FillRotatedRect(brush, band);
        }
    }
}
