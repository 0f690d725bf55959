using System.Collections;
using System.Collections.Generic;
using CyteNo.TrendX.VisualModel;

/// <summary>
/// The elements of a section's main block, parents before their children, as the ArenaX 3D exporter
/// visits them (taken-away elements are skipped).
/// </summary>
internal sealed class ElementWalker : IEnumerable<BoundsVisitor>
{
	private readonly Section section;

	public ElementWalker(Section section)
	{
		this.section = section;
	}

	public IEnumerator<BoundsVisitor> GetEnumerator()
	{
		var iterator = new ElementIterator(this.section.Model.ElementBlocks.Main);
		iterator.Section = this.section;
		while (iterator.SeekNext())
			yield return new BoundsVisitor(iterator.Element, iterator.GetOperationModifier());
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
