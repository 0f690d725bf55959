/*
 * Holds the ordered actions of one edit and searches them backwards from the newest, stopping at
 * the first boundary action, so lookups and removals only see actions added after it.
 */
using System.Collections.Generic;

internal sealed class EditRecord
{
	private readonly List<UndoAction> m_recordItems = new List<UndoAction>();

	public List<UndoAction> Nodes
	{
		get { return m_recordItems; }
	}

	public UndoAction FindNode(UndoEntry entry, object id)
	{
		for (int i = Nodes.Count - 1; i >= 0; i--)
		{
			UndoAction current = m_recordItems[i];
			if (current.IsBoundary)
				return null;

			if (!current.Matches(entry))
				continue;
			// An action with no id matches any id; one with an id matches only when it holds the
			// same id reference.
			if (current.Id != null && current.Id != id)
				continue;
			return current;
		}
		return null;
	}

	public void RemoveNode(UndoEntry entry)
	{
		for (int i = m_recordItems.Count - 1; i >= 0; i--)
		{
			UndoAction current = m_recordItems[i];
			if (current.IsBoundary)
				return;
			if (current.Matches(entry))
				m_recordItems.RemoveAt(i);
		}
	}
}
