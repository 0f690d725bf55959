/// <summary>
/// A node of a tree that the ArenaX 3D exporter writes to sort items by their boxes: a split
/// (<see cref="Node{T}"/>) or a leaf (<see cref="ModelNodeList{T}"/>). Splits and leaves are numbered
/// apart, each from 0 in the order they are written.
/// </summary>
internal abstract class Part<T> where T : ModelItem
{
	protected Part(int index, BoundingBox bounds)
	{
		this.Index = index;
		this.Bounds = bounds;
	}

	public int Index { get; private set; }

	/// <summary>The box of the items below the node.</summary>
	public BoundingBox Bounds { get; private set; }
}
