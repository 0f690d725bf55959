/*
 * Builds a Direct2D linear gradient brush that runs between two stored points, with its colour
 * stops placed according to a rate value. The public CreateBrush does not draw anything itself. It
 * hands ElementBrushDirect2D1 a factory that captures the context and offset, and the private
 * CreateBrush runs when that factory is called. It shifts both points by the offset, builds the
 * stops, and wraps the resulting Direct2D brush.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Color = System.Windows.Media.Color;

internal sealed class LinearGradientBrushFragment2 : ElementBrushFragmentDirect2D1
{
    /// <summary>
    /// The colours are stored as packed ARGB and converted to Direct2D colours each time a brush is
    /// built.
    /// </summary>
    private readonly uint colorArgb;
    private readonly uint endColorArgb;
    private readonly Vector2 startPoint;
    private readonly Vector2 endPoint;
    private readonly double rate;

    internal LinearGradientBrushFragment2(uint id, Color color, Color endColor, Vector2 startPoint, Vector2 endPoint, double rate) : base(id)
    {
        colorArgb = ColorType.ToArgb(color);
        endColorArgb = ColorType.ToArgb(endColor);
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.rate = rate;
    }

    private Direct2DBrush CreateBrush(ElementDrawFragmentContextDirect2D1 context, Vector2? offset)
    {
        // Maps rate onto a stop position by (1 + rate) / 2, so rate -1, 0 and 1 give 0, 0.5 and 1.
        var fRate = (float)(1d + rate) / 2f;
        var startColor = ColorConverter.ToDirect2DColor(colorArgb);
        var endColor = ColorConverter.ToDirect2DColor(endColorArgb);
        GradientStop[] stops;
        // For rate -1, fRate is 0, and the stops run from the end colour at 0 to the start colour
        // at 1.
        if (fRate <= 0)
        {
            stops = new GradientStop[]
            {
                new GradientStop(fRate, endColor),
                new GradientStop(1, startColor)
            };
        }
        else if (fRate < 0.5)
        {
            // The position is mirrored past the midpoint; for rate -0.2, fRate 0.4 becomes 0.6,
            // giving stops at -0.2, 0.4 and 1.
            fRate = 1 - fRate;
            stops = new GradientStop[]
            {
                new GradientStop(1 - fRate * 2, startColor),
                new GradientStop(1 - fRate, endColor),
                new GradientStop(1, startColor)
            };
        }
        else if (fRate < 1)
        {
            // For rate 0, fRate is 0.5, so the stops are start at 0, end at 0.5 and start again at
            // 1: a band of the end colour in the middle.
            stops = new GradientStop[]
            {
                new GradientStop(0, startColor),
                new GradientStop(fRate, endColor),
                new GradientStop(fRate * 2, startColor)
            };
        }
        else
        {
            // For rate 1, fRate is 1, so the gradient runs from the start colour at 0 to the end
            // colour at 1.
            stops = new GradientStop[]
            {
                new GradientStop(0, startColor),
                new GradientStop(fRate, endColor)
            };
        }
        var startPt = startPoint;
        var endPt = endPoint;
        // The same offset moves both points, which shifts the gradient without changing its
        // direction or length.
        if (offset.HasValue)
        {
            startPt += offset.Value;
            endPt += offset.Value;
        }
        var start = GeometryConverter.ToDirect2D(startPt);
        var end = GeometryConverter.ToDirect2D(endPt);
        var renderTarget = context.D2dRenderTarget;
        // The using block releases this code's handle to the stop collection once the brush has
        // been created from it.
        using (var gradientStops = renderTarget.CreateGradientStopCollection(stops, Gamma.StandardRgb, ExtendMode.Clamp))
        {
            var linearGradientBrushProperties = new LinearGradientBrushProperties(start, end);
            var gradientBrush = renderTarget.CreateLinearGradientBrush(linearGradientBrushProperties, gradientStops);
            return new Direct2DBrush(gradientBrush);
        }
    }

    public override ElementBrushDirect2D1 CreateBrush(ElementDrawFragmentContextDirect2D1 context, Vector2 targetSize, Vector2? offset)
    {
        // The context and offset are captured, so the Direct2D brush is built only when
        // ElementBrushDirect2D1 invokes this factory.
        return new ElementBrushDirect2D1(this,
            () => CreateBrush(context, offset));
    }
}
