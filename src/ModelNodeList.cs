using CyteNo.TrendX.Math.Geometry3D;

/// <summary>A leaf of a tree: the items that lie in it.</summary>
internal sealed class ModelNodeList<T> : Part<T> where T : ModelItem
{
	public ModelNodeList(int index, Rect3D bounds, ModelNode<T>[] nodes)
		: base(index, new BoundingBox(bounds))
	{
		this.Nodes = nodes;
	}

	public ModelNode<T>[] Nodes { get; private set; }
}
