namespace CyteNo.TrendX.Collections.Generic
{
	/// <summary>
	/// 026 (HitTest2DElementImplementer) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
