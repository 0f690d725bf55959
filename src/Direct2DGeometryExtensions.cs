/*
 * Converts the library's 2D shapes (lines, circular and elliptical arcs, cubic Béziers, polylines
 * and poly-Béziers) into Direct2D points and path segments. A Direct2D segment holds only its
 * destination point, so each segment is built from the shape's End and control points. The
 * GetStartAnd methods also return the start point separately, for use when a figure is begun.
 * ToPoints drops the first polyline point for the same reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;

// D2D1 Extensions
internal static class Direct2DGeometryExtensions
{
    public static Point2F GetEndPoint(this Line2D self)
    {
        return self.End.ToDirect2D();
    }

    public static ArcSegment ToArcSegment(this Arc2D self)
    {
        var sweepDirection = default(SweepDirection);
        var sweepAngle = 0.0;

        // A non-negative trim size draws clockwise and a negative one counterclockwise, so the
        // sign of Trim.Size alone sets the direction.
        if (self.Trim.Size >= 0.0)
            sweepDirection = SweepDirection.Clockwise;
        else
            sweepDirection = SweepDirection.CounterClockwise;

        sweepAngle = Math.Abs(self.Trim.Size);

        var to = self.End.ToDirect2D();
        // A circle has the same radius on both axes, which is why the segment below gets a
        // rotation of zero.
        var size = new Vector2(self.Radius, self.Radius).ToDirect2DSize();
        // Two arcs of the same radius join any pair of endpoints, and this flag picks one of them:
        // a sweep below AngleType.Pi gives Small and anything else gives Large; for example, a
        // trim size of -4.0 gives CounterClockwise and Large.
        var arcSize = sweepAngle < AngleType.Pi ?
            ArcSize.Small : ArcSize.Large;
        return new ArcSegment(to, size, 0.0F, sweepDirection, arcSize);
    }

    public static ArcSegment ToArcSegment(this EllipticalArc2D self)
    {
        var sweepDirection = default(SweepDirection);
        var sweepAngle = 0.0;

        var obj = self;

        if (obj.Trim.Size >= 0.0)
            sweepDirection = SweepDirection.Clockwise;
        else
            sweepDirection = SweepDirection.CounterClockwise;

        sweepAngle = Math.Abs(obj.Trim.Size);

        var to = obj.End.ToDirect2D();
        var size = obj.Radius.ToDirect2DSize();
        // The Direct2D arc rotation is given in degrees, so the ellipse angle is converted here.
        var angle = (float)obj.Angle.ToDegree();
        var arcSize = sweepAngle < AngleType.Pi ?
            ArcSize.Small : ArcSize.Large;
        return new ArcSegment(to, size, angle, sweepDirection, arcSize);
    }

    public static BezierSegment ToBezierSegment(this Bezier2D self)
    {
        var c0 = self.Control0.ToDirect2D();
        var c1 = self.Control1.ToDirect2D();
        var end = self.End.ToDirect2D();
        return new BezierSegment(c0, c1, end);
    }

    public static IEnumerable<Point2F> ToPoints(this Polyline2D self)
    {
        // The first point is treated as the figure start, supplied elsewhere, so only the rest
        // become segment points; an empty or one-point polyline yields nothing.
        return self.Points.Skip(1).Select(point => point.ToDirect2D());
    }

    public static IEnumerable<BezierSegment> ToBezierSegments(this PolyBezier2D self)
    {
        // Only segment data is produced, so the start of the first edge must be supplied
        // separately as the figure start.
        return self.Edges.Select(bzr => bzr.ToBezierSegment());
    }

    public static void GetStartAndEnd(this Line2D self, out Point2F start, out Point2F end)
    {
        start = self.Start.ToDirect2D();
        end = self.GetEndPoint();
    }

    public static void GetStartAndArc(this Arc2D self, out Point2F start, out ArcSegment arc)
    {
        start = self.Start.ToDirect2D();
        arc = self.ToArcSegment();
    }

    public static void GetStartAndArc(this EllipticalArc2D self, out Point2F start, out ArcSegment arc)
    {
        var obj = self;

        start = obj.Start.ToDirect2D();
        arc = obj.ToArcSegment();
    }

    public static void GetStartAndBezier(this Bezier2D self, out Point2F start, out BezierSegment seg)
    {
        start = self.Start.ToDirect2D();
        seg = self.ToBezierSegment();
    }
}
