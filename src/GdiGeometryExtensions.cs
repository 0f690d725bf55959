/*
 * Converts 2D shapes into the values GDI+ drawing calls take: two endpoints for lines, four points
 * for Béziers, and for arcs a bounding rectangle with start and sweep angles in degrees. Both arc
 * methods return false when the rectangle is tiny in width or height. In that case the angles stay
 * zero, though the rectangle is still set, so callers can skip the draw. For elliptical arcs, the
 * start and sweep are measured from the ellipse's own rotated axis, and the rotation is returned
 * separately.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Real = CyteNo.TrendX.Math.Geometry.SingleRealType;
using Vector = CyteNo.TrendX.Math.Geometry.Vector2;
using Point = System.Drawing.PointF;
using Rect = System.Drawing.RectangleF;
using D2D1_POINT_2F = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F;
using D2D1_SIZE_F = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF;
using D2D1_SWEEP_DIRECTION = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SweepDirection;
using D2D1_ARC_SIZE = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.ArcSize;
using D2D1_ARC_SEGMENT = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.ArcSegment;
using GeometryConverter = CyteNo.TrendX.Graphics.Gdi.GeometryConverter;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;
using System.Windows;
using XamlGeneratedNamespace;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using PointD = System.Drawing.PointF;
using RectD = System.Drawing.RectangleF;

// GDI extension methods
internal static class GdiGeometryExtensions
{
    public static void GetGdiLinePoints(this Line2D self,
        out Point fromPoint, out Point toPoint)
    {
        fromPoint = self.Start.ToGdi();
        toPoint = self.End.ToGdi();
    }

    public static bool GetGdiArcBounds(this Arc2D self,
        out RectD rect, out float startAngle, out float sweepAngle)
    {
        // Out parameters must all be assigned before the early false return, so the angles are
        // zeroed first.
        startAngle = sweepAngle = 0F;
        var circle = self.GetCircle();
        rect = circle.Bounds.ToGdi();
        // A tiny width or height would make a degenerate GDI+ arc, so false is returned and the
        // rectangle still holds the computed bounds.
        if (Real.IsTiny(rect.Width) ||
            Real.IsTiny(rect.Height))
        {
            return false;
        }

        startAngle = (float)self.Trim.Origin.ToDegree();
        sweepAngle = (float)self.Trim.Size.ToDegree();
        return true;
    }

    public static bool GetGdiEllipticalArcBounds(this EllipticalArc2D self,
        out RectD rect, out float startAngle, out float sweepAngle, out float angle)
    {
        startAngle = sweepAngle = angle = 0F;
        // Radius holds the two semi-axes, so doubling it gives the full size of the unrotated
        // rectangle around the center.
        var pie = Rect2D.FromCenterSize(self.Center, self.Radius * 2);
        rect = pie.ToGdi();
        if (Real.IsTiny(rect.Width) ||
            Real.IsTiny(rect.Height))
        {
            return false;
        }

        // Subtracting the ellipse rotation measures the start angle in the ellipse's own frame,
        // matching a rectangle drawn without rotation.
        var startRadian = (self.Start - self.Center).Angle - self.Angle;
        // The threshold is a tiny bit under a full turn, so a trim that is a full turn apart from
        // rounding becomes exactly plus or minus a full circle.
        var fullRadian = AngleType.Pi * 2 - AngleType.TinyValue;
        double sweepRadian;
        if (self.Trim.Size >= fullRadian)
            sweepRadian = AngleType.Pi * 2;
        else if (self.Trim.Size <= -fullRadian)
            sweepRadian = -AngleType.Pi * 2;
        else
        {
            var endRadian = (self.End - self.Center).Angle - self.Angle;
            // The sweep is taken from the actual end point rather than from Trim.Size; for a
            // negative trim, a full turn is subtracted below so the sweep runs the other way.
            sweepRadian = AngleType.Regulate(endRadian - startRadian);
            if (self.Trim.Size < 0.0)
                sweepRadian -= AngleType.Pi * 2;
        }

        startAngle = (float)startRadian.ToDegree();
        sweepAngle = (float)sweepRadian.ToDegree();
        angle = (float)self.Angle.ToDegree();
        return true;
    }

    public static void GetGdiBezierPoints(this Bezier2D self,
        out Point start, out Point control0, out Point control1, out Point end)
    {
        start = self.Start.ToGdi();
        control0 = self.Control0.ToGdi();
        control1 = self.Control1.ToGdi();
        end = self.End.ToGdi();
    }
}
