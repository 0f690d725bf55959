/*
 * Draws one marker shape of a given type with a pen, scaled, rotated and placed at a point. Draw
 * creates a pen for the stored pen fragment and may offset both the point and the render transform
 * by a translation from the context. It then builds a transformed copy of the context's marker
 * geometry for the type and strokes it. The pushed transform is popped even when drawing throws,
 * and both the pen and the transformed geometry are disposed after the draw.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.Graphics.Direct2D1;
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.VisualModel.Base2D;
    using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

    public sealed class MarkerElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
    {
        private readonly ElementPenFragmentDirect2D1 pen;
        private readonly MarkerType type;
        private readonly Vector2 point;
        private readonly double size;
        private readonly double angle;

        public MarkerElementDrawFragmentDirect2D1(
            ElementPenFragmentDirect2D1 pen,
            MarkerType type,
            Vector2 point,
            double size,
            double angle)
        {
            this.pen = pen;
            this.type = type;
            this.point = point;
            this.size = size;
            this.angle = angle;
        }

        private void DrawInternal(
            ElementDrawFragmentContextDirect2D1 context,
            ElementPenDirect2D1 pen,
            Vector2 point)
        {
            var deviceContext = context.RenderContext;
            // A null geometry for the marker type draws nothing.
            var geometry = deviceContext.GetMarkerDeviceGeometry(this.type);
            if (geometry == null)
            {
                return;
            }
            // The matrix is composed as scaling, then rotation (skipped for an angle of exactly
            // 0.0), then translation to point; for size 4 and angle 0 it is a 4x scale followed by
            // a move to point.
            var matrix = Matrix2D.Scaling(this.size);
            if (this.angle != 0.0)
            {
                matrix *= Matrix2D.Rotation(this.angle);
            }
            matrix *= Matrix2D.Translation(point);
            var matrixF = GeometryConverter.ToDirect2D(matrix);
            var d2dFactory = context.D2dFactory;
            // The transformed geometry lives only for this one pen draw and is disposed right
            // after it.
            using (
                var transformedGeometry = d2dFactory.CreateTransformedGeometry(geometry, matrixF))
            {
                pen.Draw(context, transformedGeometry);
            }
        }

        private void DrawInternal(ElementDrawFragmentContextDirect2D1 context)
        {
            using (var pen = context.CreatePen(this.pen, context.GetDrawRestriction(this.pen)))
            {
                if (pen == null)
                {
                    return;
                }
                var point = this.point;
                // With a translation t, the point moves by t and the pushed transform is -t; for
                // point (500, 20) and t (-500, 0) the geometry is built at (0, 20) and the
                // transform shifts it back.
                var translation = context.GetSuitableTranslation(point);
                if (translation != null)
                {
                    context.PushTransform(-translation.Value);
                    point += translation.Value;
                }
                // The finally block keeps push and pop paired, also if drawing throws.
                try
                {
                    this.DrawInternal(context, pen, point);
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

        public override void Draw(ElementDrawFragmentContextDirect2D1 context)
        {
            this.DrawInternal(context);
        }
    }
}
