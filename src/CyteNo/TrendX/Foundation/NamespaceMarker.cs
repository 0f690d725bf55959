namespace CyteNo.TrendX.Foundation
{
	/// <summary>
	/// The Direct3D 11 2D device (031) imports this namespace but takes no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
