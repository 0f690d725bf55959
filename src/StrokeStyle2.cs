/*
 * Holds a Direct2D stroke description (start and end caps, line join and an optional dash pattern)
 * in readonly fields and compares two instances by value; the dash array is stored as passed, not
 * copied.
 */
using System;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

internal sealed class StrokeStyle2 : IEquatable<StrokeStyle2>
{
    public readonly CapStyle StartCap;
    public readonly CapStyle EndCap;
    public readonly LineJoin Join;
    public readonly float[] DashPattern;

    public StrokeStyle2(CapStyle startCap, CapStyle endCap, LineJoin join, float[] dashPattern)
    {
        StartCap      = startCap;
        EndCap   = endCap;
        Join    = join;
        DashPattern  = dashPattern;
    }

    /// <summary>
    /// Dash patterns match when both are null or both have equal elements in order; null never
    /// matches a non-null array, even an empty one.
    /// </summary>
    public bool Equals(StrokeStyle2 other)
    {
        if (other == null)
            return false;
        return
            StartCap == other.StartCap
            && EndCap == other.EndCap
            && Join == other.Join
            && (DashPattern == null || other.DashPattern == null
                ? DashPattern == other.DashPattern
                : DashPattern.Length == other.DashPattern.Length
                  && DashPattern.SequenceEqual(other.DashPattern));
    }
}
