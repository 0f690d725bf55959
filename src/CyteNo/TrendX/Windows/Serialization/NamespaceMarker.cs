namespace CyteNo.TrendX.Windows.Serialization
{
	/// <summary>
	/// 026 (_Commands) import this namespace but take no type from it; this marker makes it exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
