/*
 * Approximates curves by straight-line shapes: circles and ellipses become polygons, while arcs
 * and Béziers become polylines. For circles, ellipses and arcs, the division count comes from the
 * shape's GetPseudoDivisionCount using the context's PseudoDifference. The Bézier count is fixed
 * at 100 and ignores the context. Every count is capped at 10000 before the shape's GetPseudo
 * method builds the points.
 */
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;

internal static class PseudoGeometryExtensions
{
    public static Polygon2D ToPseudoPolygon(
        this Circle2D self, ElementDrawFragmentContext2D context)
    {
        var difference = context.PseudoDifference;
        var divisionCount = self.GetPseudoDivisionCount(difference);
		const int maximumDivisionCount = 10000;
        // The cap keeps a very small PseudoDifference from producing an enormous point list; no
        // lower bound is applied here.
        if (divisionCount > maximumDivisionCount)
            divisionCount = maximumDivisionCount;
        return self.GetPseudoPolygon(divisionCount);
    }

    public static Polygon2D ToPseudoPolygon(
        this Ellipse2D self, ElementDrawFragmentContext2D context)
    {
        var difference = context.PseudoDifference;
        var divisionCount = self.GetPseudoDivisionCount(difference);
		const int maximumDivisionCount = 10000;
        if (divisionCount > maximumDivisionCount)
            divisionCount = maximumDivisionCount;
        return self.GetPseudoPolygon(divisionCount);
    }

    public static Polyline2D ToPseudoPolyline(
        this Arc2D self, ElementDrawFragmentContext2D context)
    {
        var difference = context.PseudoDifference;
        var divisionCount = self.GetPseudoDivisionCount(difference);
		const int maximumDivisionCount = 10000;
        if (divisionCount > maximumDivisionCount)
            divisionCount = maximumDivisionCount;
        return self.GetPseudoPolyline(divisionCount);
    }

    public static Polyline2D ToPseudoPolyline(
        this EllipticalArc2D self, ElementDrawFragmentContext2D context)
    {
        var difference = context.PseudoDifference;
        var divisionCount = self.GetPseudoDivisionCount(difference);
		const int maximumDivisionCount = 10000;
        if (divisionCount > maximumDivisionCount)
            divisionCount = maximumDivisionCount;
        return self.GetPseudoPolyline(divisionCount);
    }

    public static Polyline2D ToPseudoPolyline(
        this Bezier2D self, ElementDrawFragmentContext2D context)
    {
        // The context is unused for Béziers, so the count is always 100 and the cap below never
        // takes effect.
        var divisionCount = 100;
		const int maximumDivisionCount = 10000;
        if (divisionCount > maximumDivisionCount)
            divisionCount = maximumDivisionCount;
        return self.GetPseudoPolyline(divisionCount);
    }
}
