namespace CyteNo.TrendX.Graphics.Direct3D.Interop
{
    /// <summary>
    /// The elements (037 GeometryDrawFragment2, 038 Mesh3DElementDrawerDirect3D119 and 1111) import
    /// this namespace but take no type from it; this marker makes it exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
