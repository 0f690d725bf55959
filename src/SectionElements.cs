using System.Collections;
using System.Collections.Generic;
using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.VisualModel;

/// <summary>
/// The elements that the ArenaX 2D exporter reads from a section: the main block's elements, parents
/// before their children, each handed out on one <see cref="ElementOperationRunner"/> whose iterator stands
/// on it. With the symbols, the elements of every symbol of the model follow (they are written to the file
/// too, so their pens, materials, images, texts and nested symbols go into its tables).
/// </summary>
internal sealed class SectionElements : IEnumerable<ElementOperationRunner>
{
	private readonly Section section;
	private readonly bool includesSymbols;

	public SectionElements(Section section, bool includesSymbols)
	{
		this.section = section;
		this.includesSymbols = includesSymbols;
	}

	/// <summary>
	/// Whether an element is written: neither taken away (kept only for undo) nor an assistant element.
	/// </summary>
	public static bool IsExportable(TreeItemNode<Element> node)
	{
		return node.Item != null && !node.IsRemoved && (node.Item.States & ElementStates.Assistant) == 0;
	}

	public IEnumerator<ElementOperationRunner> GetEnumerator()
	{
		Model model = this.section.Model;
		var main = new ElementIterator(model.ElementBlocks.Main);
		main.Section = this.section;
		foreach (ElementOperationRunner runner in Walk(main))
			yield return runner;
		if (!this.includesSymbols)
			yield break;
		var keys = new List<uint>(model.SymbolMap.Keys);
		keys.Sort();
		foreach (uint key in keys) {
			ElementIterator root = model.SymbolMap.GetElementsRoot(key);
			if (root == null)
				continue;
			root.SetScope();
			foreach (ElementOperationRunner runner in Walk(root))
				yield return runner;
		}
	}

	private static IEnumerable<ElementOperationRunner> Walk(ElementIterator iterator)
	{
		var runner = new ElementOperationRunner(iterator);
		while (iterator.SeekNext()) {
			if (!IsExportable(iterator.Node))
				continue;
			runner.CurrentElement = iterator.Element;
			yield return runner;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
