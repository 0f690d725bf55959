/*
 * Converts geometry Vector3 and Rect3D values into the data-converter vector and rectangle types
 * by copying their components.
 */
using CyteNo.TrendX.DataConverter;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;

internal static class GeometryDataConverterExtensions
{
    public static dcVector3 ToDcVector3(this Vector3 vector) { return new dcVector3() { X = vector.X, Y = vector.Y, Z = vector.Z }; }
    /// <summary>
    /// Reuses ToDcVector3 for Origin and Size, so both are copied component by component in the
    /// same way.
    /// </summary>
    public static dcRect3D ToDcRect3D(this Rect3D rect) { return new dcRect3D() { Origin = rect.Origin.ToDcVector3(), Size = rect.Size.ToDcVector3() }; }
}
