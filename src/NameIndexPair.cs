/// <summary>A name and its index in a name table of the ArenaX 3D exporter.</summary>
internal sealed class NameIndexPair<T0, T1>
{
	public NameIndexPair(T0 first, T1 second)
	{
		this.First = first;
		this.Second = second;
	}

	public T0 First { get; private set; }

	public T1 Second { get; private set; }
}
