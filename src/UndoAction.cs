using System.Collections.Generic;
using CyteNo.TrendX.Data.UndoManager;

/// <summary>
/// One recorded change of an undo entry. Its state names what the next Perform brings the entry
/// to: Initial swaps the item's backed-up values with its current ones, Backed backs a container
/// item up and removes it, Restored puts a backed-up container item back.
/// </summary>
internal sealed class UndoAction
{
	private readonly UndoEntry m_entry;
	private readonly object m_id;
	private readonly bool m_isBoundary;
	private UndoItemState m_state;
	private object[] m_data;

	public UndoAction(UndoItemState state, UndoEntry entry, object id)
	{
		m_entry = entry;
		m_id = id;
		m_state = state;
		// Inserting or removing moves the positions that later records name their items by, so
		// records are never merged across such an action.
		m_isBoundary = state != UndoItemState.Initial;

		// An inserted item is still in its container and is backed up only when undone; values
		// and removed items are saved now, before the change is made.
		if (state == UndoItemState.Initial)
			m_data = Backup((ISimpleUndoItem)entry.ResolveItem());
		else if (state == UndoItemState.Restored)
			m_data = Backup((ISimpleUndoContainerItem)entry.ResolveItem(), false);
	}

	public object Id
	{
		get { return m_id; }
	}

	public bool IsBoundary
	{
		get { return m_isBoundary; }
	}

	public bool Matches(UndoEntry entry)
	{
		return m_entry == entry;
	}

	/// <summary>
	/// Undoes the change, or redoes it after an undo; each call turns the entry back to the other
	/// side of the change, so undo and redo differ only in the order the engine calls them.
	/// </summary>
	public void Perform(bool redoes)
	{
		ISimpleUndoItemBase item = m_entry.ResolveItem();
		int index = 0;
		switch (m_state)
		{
			case UndoItemState.Initial:
				ISimpleUndoItem valueItem = (ISimpleUndoItem)item;
				object[] current = Backup(valueItem);
				valueItem.Restore(m_id, false, m_data, ref index);
				m_data = current;
				break;
			case UndoItemState.Backed:
				m_data = Backup((ISimpleUndoContainerItem)item, true);
				m_state = UndoItemState.Restored;
				break;
			default:
				((ISimpleUndoContainerItem)item).RestoreItem(m_id, m_data, ref index);
				m_state = UndoItemState.Backed;
				break;
		}
	}

	private object[] Backup(ISimpleUndoItem item)
	{
		List<object> data = new List<object>();
		item.Backup(m_id, false, data);
		return data.ToArray();
	}

	private object[] Backup(ISimpleUndoContainerItem item, bool removes)
	{
		List<object> data = new List<object>();
		item.BackupItem(m_id, data, removes);
		return data.ToArray();
	}
}
