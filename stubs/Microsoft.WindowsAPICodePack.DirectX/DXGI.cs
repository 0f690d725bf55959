// A stand-in for the Windows API Code Pack DirectX library: the parts import the namespace
// Microsoft.WindowsAPICodePack.DirectX.DXGI but take no type from it (the DXGI types they use are
// in .Graphics), so it holds only this marker, which makes the namespace exist.
namespace Microsoft.WindowsAPICodePack.DirectX.DXGI
{
	internal static class NamespaceMarker
	{
	}
}
