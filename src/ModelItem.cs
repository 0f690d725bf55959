/// <summary>
/// An item that the ArenaX 3D exporter sorts into a tree by its box: a shape (<see cref="ModelPart"/>)
/// or a piece of collision geometry (<see cref="Geometry2"/>).
/// </summary>
internal abstract class ModelItem
{
	/// <summary>Gets or sets the item's box.</summary>
	public BoundingBox Bounds { get; set; }

	/// <summary>Gets or sets the item's index in its table of the file.</summary>
	public int Order { get; set; }
}
