namespace CyteNo.TrendX.Graphics.Direct3D11.Interop
{
	/// <summary>
	/// The elements (038) import this namespace but take no type from it; this marker makes it
	/// exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
