/// <summary>
/// The hidden text that the bounding-box renderers of the Direct3D 11 device hand to
/// <see cref="ModelViewControlDirect3D11.s"/>; the tree does not hold it, so it is empty.
/// </summary>
internal static class Sizes
{
	internal static readonly string sizes = string.Empty;
}
