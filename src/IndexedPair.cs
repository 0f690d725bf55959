/// <summary>An item and its index in a table of the ArenaX 3D exporter.</summary>
internal sealed class IndexedPair<T0, T1>
{
	public IndexedPair(T0 first, T1 second)
	{
		this.First = first;
		this.Second = second;
	}

	public T0 First { get; private set; }

	public T1 Second { get; private set; }
}
