/// <summary>A leaf of a tree of the ArenaX 3D exporter and the indices of the items in it.</summary>
internal sealed class IndexGroup<T0, T1>
{
	public IndexGroup(T0 group, T1 indices)
	{
		this.Group = group;
		this.Indices = indices;
	}

	public T0 Group { get; private set; }

	public T1 Indices { get; private set; }
}
