/*
 * Draws a poly-curve element with Direct2D. The public Draw first rejects curves with fewer than
 * two points and applies the optional matrix to a clone. The private Draw then chooses one of two
 * routes. If the context accepts the curve's rough size and the pen has no caps dash style, the
 * whole curve becomes one hollow, open path geometry, drawn under a temporary translation.
 * Otherwise each edge is drawn on its own, and edges whose rough bounds miss the viewport clip
 * rectangle are skipped.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct2D1;
using d2d = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using System.Linq;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
  public sealed class
    PolyCurveElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
  {
    #region fields

    private readonly ElementPenFragmentDirect2D1 _pen;
    /// <summary>
    /// When null, Draw uses the stored curve as is; otherwise it transforms a clone by this matrix
    /// on every call.
    /// </summary>
    private readonly Matrix2D? _matrix;
    private readonly PolyCurve2D _polyCurve;

    #endregion

    #region constructors

    public PolyCurveElementDrawFragmentDirect2D1(
      ElementPenFragmentDirect2D1 pen, Matrix2D? matrix, PolyCurve2D polyCurve)
    {
      _pen = pen;
      _matrix = matrix;
      // A clone is kept rather than the caller's reference, and Draw never transforms this field
      // in place.
      _polyCurve = polyCurve.Clone();
    }

    #endregion

    #region methods

    private static void AddLineSegments(
      ElementDrawFragmentContextDirect2D1 context,
      PolyCurvePoint2D[] points, bool closeFigure, d2d::GeometrySink geometrySink)
    {
      // Every point goes into AddLines, including the first one, which the caller already passed
      // to BeginFigure as the start.
      PolyCurvePoint2D[] linePoints = points;
      var d2dPoints = linePoints.Select(p => GeometryConverter.ToDirect2D(p.Position)).ToArray();
      geometrySink.AddLines(d2dPoints);
    }

    private static void AddEdgeSegments(
      ElementDrawFragmentContextDirect2D1 context,
      PolyCurvePoint2D[] points, bool closeFigure, d2d::GeometrySink geometrySink)
    {
      // Line edges contribute only their end point, because the sink continues from the current
      // point. Edge types not matched below add nothing.
      foreach (var polyEdge in
        PolyCurve2D.GetPolyEdges(points, closeFigure))
      {
        if (polyEdge is Line2D line2d)
        {
          var line = Direct2DGeometryExtensions.GetEndPoint(line2d);
          geometrySink.AddLine(line);
        }
        else
        {
          if (polyEdge is Arc2D arc2d)
          {
            var arc = Direct2DGeometryExtensions.ToArcSegment(arc2d);
            geometrySink.AddArc(arc);
          }
          else
          {
            if (polyEdge is EllipticalArc2D ellips2d)
            {
              var arc = Direct2DGeometryExtensions.ToArcSegment(ellips2d);
              geometrySink.AddArc(arc);
            }
            else
            {
              if (polyEdge is Bezier2D bezier2d)
              {
                var bezier = Direct2DGeometryExtensions.ToBezierSegment(bezier2d);
                geometrySink.AddBezier(bezier);
              }
              else
              {
                if (polyEdge is Polyline2D polyline2d)
                {
                  var points2 = Direct2DGeometryExtensions.ToPoints(polyline2d);
                  geometrySink.AddLines(
                    points2);
                }
                else
                {
                  if (polyEdge is PolyBezier2D polyBezier2d)
                  {
                    var beziers = Direct2DGeometryExtensions.ToBezierSegments(polyBezier2d);
                    geometrySink.AddBeziers(
                      beziers);
                  }
                }
              }
            }
          }
        }
      }
    }

    internal static void AddSegments(
      ElementDrawFragmentContextDirect2D1 context,
      PolyCurvePoint2D[] points, bool closeFigure, d2d::GeometrySink geometrySink)
    {
      // Null or single-point arrays add no segments and leave the figure with only its start
      // point.
      if (points == null)
        return;

      if (points.Length < 2)
        return;

      var points2 = points.AsEnumerable();
      if (!closeFigure)
      {
        // For an open figure the last point is left out of the type check, so its type cannot
        // affect which route is taken. For example, three open points typed Line, Line, Arc check
        // only the first two and take the line route.
        points2 = points2.Take((points.Length - 1));
      }

      var pointsSimple = points2.All(
        point => point.GeometryType == PolyCurvePointType2D.Line);

      // The cheaper AddLines route applies only when every checked point is a Line; any other type
      // sends the whole array through per-edge conversion.
      if (pointsSimple)
      {
        AddLineSegments(context, points, closeFigure,
                        geometrySink);
      }
      else
      {
        AddEdgeSegments(context, points, closeFigure,
                        geometrySink);
      }
    }

    private static void Draw(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenDirect2D1 pen, PolyCurve2D curve)
    {
      // Assumes at least one point; the public Draw guarantees two before reaching here.
      d2d::Point2F start = GeometryConverter.ToDirect2D(curve.Points[0].Position);

      var d2d_factory = context.D2dFactory;
      using (var path = d2d_factory.CreatePathGeometry())
      {
        using (var geometrySink = path.Open())
        {
          // The figure is hollow and ended open, and closeFigure is passed as false, so the curve
          // is stroked as an unfilled open path.
          geometrySink.BeginFigure(start, d2d::FigureBegin.Hollow);
          AddSegments(context, curve.Points, false,
                      geometrySink);
          geometrySink.EndFigure(d2d::FigureEnd.Open);
          geometrySink.Close();
        }

        pen.Draw(context, path);
      }
    }

    private static void DrawCapsTranslatedToOrigin(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenFragmentDirect2D1 fragment,
      PolyCurve2D curve)
    {
      var restr = context.GetDrawRestriction(fragment);
      ElementPenDirect2D1 pen = context.CreatePen(fragment, restr);
      // A null pen means nothing is drawn and nothing needs disposing.
      if (pen == null)
        return;

      try
      {
        var bounds = curve.RoughBounds;
        var center = bounds.Center;
        // A null result means no translation: the curve is drawn with its own coordinates and no
        // transform is pushed.
        var origin = context.GetSuitableTranslation(center);

        if (origin != null)
        {
          // The pushed transform uses the negated origin while the cloned points below are shifted
          // by the origin itself, so the two changes come as a pair.
          context.PushTransform(-origin.Value);

          curve = curve.Clone();
          int index = 0;
          while (index < curve.Points.Length)
          {
            // This changes the positions in a copy, not in the curve that was passed in.
            curve.Points[index].Position += origin.Value;
            index++;
          }
        }

        try
        {
          Draw(context, pen, curve);
        }
        finally
        {
          // The pop happens only when a push happened, even if Draw throws, so the context's
          // transform stack stays balanced.
          if (origin != null)
            context.PopTransform();
        }
      }
      finally
      {
        ((IDisposable) pen).Dispose();
      }
    }

    internal static void DrawEdges(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenFragmentDirect2D1 pen,
      System.Collections.Generic.IEnumerable<object> edges)
    {
      // A null clip rectangle disables culling, and every recognised edge is drawn.
      var rect = context.GetViewportClipRect(pen);
      foreach (object edge in edges)
      {
        // Only Line2D, Arc2D, EllipticalArc2D and Bezier2D edges are drawn here; any other object
        // in the sequence is silently skipped.
        if (edge is Line2D line2d)
        {
          if (rect != null)
          {
            var bounds = line2d.RoughBounds;
            if (!bounds.IntersectsWith(rect.Value))
              continue;
          }

          LineElementDrawFragmentDirect2D1.DrawLineFragment(context, pen, line2d);
        }
        else
        {
          if (edge is Arc2D arc2d)
          {
            if (rect != null)
            {
              var bounds = arc2d.RoughBounds;
              if (!bounds.IntersectsWith(rect.Value))
                continue;
            }

            ArcElementDrawFragmentDirect2D1.DrawArc(
              context, pen, arc2d);
          }
          else
          {
            if (edge is EllipticalArc2D arcElips)
            {
              if (rect != null)
              {
                var bounds = arcElips.RoughBounds;
                if (!bounds.IntersectsWith(rect.Value))
                  continue;
              }

              EllipticalArcElementDrawFragmentDirect2D1.DrawArc(
                context, pen, arcElips);
            }
            else
            {
              if (edge is Bezier2D bezier)
              {
                if (rect != null)
                {
                  var bounds = bezier.RoughBounds;
                  if (!bounds.IntersectsWith(rect.Value))
                    continue;
                }
                BezierElementDrawFragmentDirect2D1.DrawBezier(
                  context, pen, bezier);
              }
            }
          }
        }
      }
    }

    private static void DrawEdges(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenFragmentDirect2D1 pen,
      PolyCurve2D curve)
    {
      DrawEdges(context, pen,
                curve.Edges);
    }

    private static bool IsSafeCurveSize(
      ElementDrawFragmentContextDirect2D1 context,
      PolyCurve2D curve)
    {
      var curveSize = curve.RoughBounds.Size;
      // Uses the rough bounds, not exact bounds, to decide whether the curve can go through a
      // single path geometry.
      return
        context.IsSafeSize(curveSize);
    }

    private static void Draw(
      ElementDrawFragmentContextDirect2D1 context,
      ElementPenFragmentDirect2D1 pen, PolyCurve2D curve)
    {
      // Both conditions must hold for the single-path route; a failure of either falls back to
      // drawing edges separately with viewport culling.
      if (IsSafeCurveSize(context, curve) && !context.CapsDashStyle(pen))
      {
        DrawCapsTranslatedToOrigin(
          context, pen,
          curve);
      }
      else
      {
        DrawEdges(context, pen,
                  curve);
      }
    }

    #region ElementDrawFragmentDirect2D1 Members

    public override void Draw(
      ElementDrawFragmentContextDirect2D1 context)
    {
      var points = _polyCurve.Points;
      if (points == null)
        return;

      // At least two points are required; this also protects the private Draw, which reads
      // Points[0] without checking.
      if (points.Length < 2)
        return;

      var curve = _polyCurve;

      if (_matrix != null)
      {
        // The transform is applied to a copy, not to the stored curve itself.
        curve = curve.Clone();
        curve.Transform(_matrix.Value);
      }

      Draw(context, _pen,
           curve);
    }

    #endregion

    #endregion
  }
}
