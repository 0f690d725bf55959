/*
 * Pairs a Direct2D brush with an optional clip rectangle; the one-argument constructor leaves
 * ClipRect null, which means the brush is drawn without clipping.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    public sealed class Direct2DBrush
    {
        public readonly Brush Brush;
        public readonly RectF? ClipRect;

        public Direct2DBrush(Brush brush, RectF? clipRect)
        {
            Brush = brush;
            ClipRect = clipRect;
        }

        public Direct2DBrush(Brush brush)
        {
            Brush = brush;
        }
    }
}
