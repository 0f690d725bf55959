/// <summary>An item in a leaf of a tree.</summary>
internal sealed class ModelNode<T> where T : ModelItem
{
	public ModelNode(T target)
	{
		this.Target = target;
	}

	public T Target { get; private set; }
}
