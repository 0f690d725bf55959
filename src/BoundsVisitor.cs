using CyteNo.TrendX.VisualModel;

/// <summary>
/// An element of a section as the ArenaX 3D exporter visits it: the element (<see cref="Parent"/>) and
/// the modifier that places it in the world (<see cref="Items"/>).
/// </summary>
internal sealed class BoundsVisitor
{
	public BoundsVisitor(Element parent, OperationElementModifier items)
	{
		this.Parent = parent;
		this.Items = items;
	}

	public Element Parent { get; private set; }

	/// <summary>The modifier of the element's place.</summary>
	public OperationElementModifier Items { get; private set; }

	/// <summary>Applies an operation to the element, with its modifier or (when not asked for) none.</summary>
	public bool Op(ElementOperation operation, bool useModifier)
	{
		return this.Parent.Operate(operation, useModifier ? this.Items : null);
	}
}
