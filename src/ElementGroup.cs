/// <summary>A leaf of a tree of the ArenaX 3D exporter and the items in it.</summary>
internal sealed class ElementGroup<T0, T1>
{
	public ElementGroup(T0 key, T1 elements)
	{
		this.Key = key;
		this.Elements = elements;
	}

	public T0 Key { get; private set; }

	public T1 Elements { get; private set; }
}
