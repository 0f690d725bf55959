/*
 * Draws one elliptical arc on a Direct2D render target. Draw applies the optional matrix to the
 * stored arc, then DrawArc picks native Direct2D drawing when a size derived from the radius
 * passes the context's safe-size check, and a polyline approximation otherwise. The native path
 * creates a pen, may shift the arc centre under a compensating pushed transform, and then strokes
 * either a whole rotated ellipse, when start and end nearly coincide, or an open arc path. Every
 * transform it changes is restored in a finally block.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
#region Using Directives

using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ellipse = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse;

#endregion

public sealed class EllipticalArcElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
{
    #region Static Methods

    internal static void DrawEllipse(ElementDrawFragmentContextDirect2D1 context, ElementPenDirect2D1 pen,
        EllipticalArc2D arc)
    {
        Point2F center;
        Point2F radius;
        // The ellipse is built unrotated around the arc centre; its tilt is applied through the
        // render target transform below.
        var ellipse = new Ellipse(center = GeometryConverter.ToDirect2D(arc.Center), (radius = GeometryConverter.ToDirect2D(arc.Radius)).X, radius.Y);
        // Only the segment's rotation angle is used here; the start point is not needed for a full
        // ellipse.
        Direct2DGeometryExtensions.GetStartAndArc(arc, out Point2F start, out ArcSegment arcSegment);
        var renderTarget = context.D2dRenderTarget;
        Matrix3x2F oldTransform = renderTarget.Transform;
        // The rotation is multiplied before the old transform, so the ellipse turns about its own
        // centre before any existing transform applies.
        renderTarget.Transform = Matrix3x2F.Rotation(arcSegment.RotationAngle, center) * oldTransform;
        try
        {
            pen.Draw(context, (brush, strokeWidth, strokeStyle) => renderTarget.DrawEllipse(ellipse, brush, strokeWidth, strokeStyle));
        }
        finally
        {
            // Restored even when drawing throws, so later draws on the shared render target are
            // not left rotated.
            renderTarget.Transform = oldTransform;
        }
    }

    internal static void DrawArcGeometry(ElementDrawFragmentContextDirect2D1 context, ElementPenDirect2D1 pen,
        EllipticalArc2D arc)
    {
        Direct2DGeometryExtensions.GetStartAndArc(arc, out Point2F start, out ArcSegment arcSegment);
        var factory = context.D2dFactory;
        using (PathGeometry geometry = factory.CreatePathGeometry())
        {
            using (GeometrySink sink = geometry.Open())
            {
                // A hollow begin and an open end stroke only the curve: no fill and no closing
                // chord.
                sink.BeginFigure(start, FigureBegin.Hollow);
                sink.AddArc(arcSegment);
                sink.EndFigure(FigureEnd.Open);
                sink.Close();
            }
            // The pen draws while the geometry is still alive; the using block disposes it
            // afterwards.
            pen.Draw(context, geometry);
        }
    }

    #endregion

    #region Static Methods

    private static void DrawArcWithPen(ElementDrawFragmentContextDirect2D1 context, ElementPenFragmentDirect2D1 penFragment,
        EllipticalArc2D arc)
    {
        var restriction = context.GetDrawRestriction(penFragment);
        var pen = context.CreatePen(penFragment, restriction);
        // Without a pen nothing is drawn.
        if (pen == null)
        {
            return;
        }
        using (pen)
        {
            Vector2? translation = context.GetSuitableTranslation(arc.Center);
            if (translation != null)
            {
                // The pushed negative translation cancels the shift of the centre on the next
                // line, so the arc lands in the same place on screen.
                context.PushTransform(-translation.Value);
                arc.Center = arc.Center + translation.Value;
            }
            try
            {
                Vector2 span = arc.End - arc.Start;
                // When start and end nearly coincide, the arc is drawn as a full ellipse.
                if (span.IsTiny)
                {
                    DrawEllipse(context, pen, arc);
                }
                else
                {
                    DrawArcGeometry(context, pen, arc);
                }
            }
            finally { if (translation != null) context.PopTransform(); }
        }
    }

    private static void DrawArcAsPolyline(ElementDrawFragmentContextDirect2D1 context, ElementPenFragmentDirect2D1 penFragment,
        EllipticalArc2D arc)
    {
        // Approximates the arc with line segments, for radii too large for native drawing.
        Polyline2D polyline = PseudoGeometryExtensions.ToPseudoPolyline(arc, context);
        PolylineElementDrawFragmentDirect2D1.DrawPolyline(context, penFragment, polyline);
    }

    private static bool CanDrawDirectly(ElementDrawFragmentContextDirect2D1 context, EllipticalArc2D arc)
    {
        // Ten times the bounding size; for example, radius (5, 3) gives (100, 60).
        var size = arc.Radius * 2d * 10d;
        return context.IsSafeSize(size);
    }

    #endregion

    #region Methods

    internal static void DrawArc(ElementDrawFragmentContextDirect2D1 context, ElementPenFragmentDirect2D1 penFragment,
        EllipticalArc2D arc)
    {
        if (CanDrawDirectly(context, arc))
        {
            DrawArcWithPen(context, penFragment, arc);
        }
        else
        {
            DrawArcAsPolyline(context, penFragment, arc);
        }
    }

    #endregion

    #region Constructors/Destructors

    public EllipticalArcElementDrawFragmentDirect2D1(ElementPenFragmentDirect2D1 pen,
        Matrix2D? matrix, EllipticalArc2D ellipticalArc)
    {
        _pen = pen;
        _matrix = matrix;
        _ellipticalArc = ellipticalArc;
    }

    #endregion

    #region Instance Fields

    private readonly ElementPenFragmentDirect2D1 _pen;
    private readonly Matrix2D? _matrix;
    private readonly EllipticalArc2D _ellipticalArc;

    #endregion

    public override void Draw(ElementDrawFragmentContextDirect2D1 context)
    {
        EllipticalArc2D arc = _ellipticalArc;
        if (_matrix != null)
        {
            // The matrix is applied before the size check, so the check sees the transformed
            // radius.
            arc.Transform(_matrix.Value);
        }
        DrawArc(context, _pen, arc);
    }
}
}
