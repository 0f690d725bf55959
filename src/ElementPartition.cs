/// <summary>
/// A leaf of a tree of the ArenaX 3D exporter and the indices of its shapes in three groups: shown and
/// not selected, shown and selected, hidden and selected.
/// </summary>
internal sealed class ElementPartition<T0, T1, T2, T3>
{
	public ElementPartition(T0 group, T1 visible, T2 selected, T3 unselected)
	{
		this.Group = group;
		this.Visible = visible;
		this.Selected = selected;
		this.Unselected = unselected;
	}

	public T0 Group { get; private set; }

	public T1 Visible { get; private set; }

	public T2 Selected { get; private set; }

	public T3 Unselected { get; private set; }
}
