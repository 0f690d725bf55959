/*
 * Builds a Direct2D radial gradient brush centred on a stored point moved by an optional offset,
 * with the rate value as its radius on both axes. The public CreateBrush hands
 * ElementBrushDirect2D1 a factory that captures the context and offset. The private CreateBrush
 * runs when that factory is called; it sets a two-stop gradient and wraps the created brush.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Color = System.Windows.Media.Color;

internal sealed class RadialGradientBrushFragment : ElementBrushFragmentDirect2D1
{
    private readonly uint colorArgb;
    private readonly uint endColorArgb;
    private readonly Vector2 startPoint;
    private readonly double rate;

    internal RadialGradientBrushFragment(uint id, Color color, Color endColor, Vector2 startPoint, double rate)
        : base(id)
    {
        colorArgb = ColorType.ToArgb(color);
        this.endColorArgb = ColorType.ToArgb(endColor);
        this.startPoint = startPoint;
        this.rate = rate;
    }

    private Direct2DBrush CreateBrush(
        ElementDrawFragmentContextDirect2D1 context,
        Vector2? offset)
    {
        var color = ColorConverter.ToDirect2DColor(colorArgb);
        var endColor = ColorConverter.ToDirect2DColor(endColorArgb);

        var stops = new GradientStop[2];
        // Position 0 is the centre, so the end colour sits at the centre and the first colour at
        // the rim.
        stops[0] = new GradientStop(0, endColor);
        stops[1] = new GradientStop(1, color);

        var offsetTemp = startPoint;
        if (offset.HasValue)
        {
            // The offset only moves the centre; the radius stays the same.
            offsetTemp += offset.Value;
        }
        var point = GeometryConverter.ToDirect2D(offsetTemp);
        // A zero origin offset puts the gradient origin exactly on the centre, so the rings are
        // concentric.
        var basePoint = new Point2F(0, 0);
        // The same value is used as both radii, so rate 50 gives a circle of radius 50 rather than
        // an ellipse.
        float r = (float)rate;
        var renderTarget = context.D2dRenderTarget;

        GradientStopCollection gradientStops;
        // Disposing the collection here releases only this code's handle once the brush has been
        // created from it.
        using (gradientStops = renderTarget
            .CreateGradientStopCollection(stops, Gamma.StandardRgb, ExtendMode.Clamp))
        {
            var radialGradientBrushProperties = new RadialGradientBrushProperties(
                point, basePoint, r, r);
            var gradientBrush = renderTarget.CreateRadialGradientBrush(
                radialGradientBrushProperties, gradientStops);
            var brush = new Direct2DBrush(gradientBrush);
            return brush;
        }
    }

    public override ElementBrushDirect2D1 CreateBrush(
        ElementDrawFragmentContextDirect2D1 context,
        CyteNo.TrendX.Math.Geometry.Vector2 targetSize,
        CyteNo.TrendX.Math.Geometry.Vector2? offset)
    {
        // Deferring creation through the captured lambda builds the brush against the context only
        // when ElementBrushDirect2D1 calls it.
        return new ElementBrushDirect2D1(this,
            () => CreateBrush(context, offset));
    }
}
