/*
 * Identifies an undo item by its topmost ancestor plus the chain of node ids that leads down to
 * it, and finds the item again by walking that chain. Equality compares the root by reference and
 * the id chains element by element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Data.UndoManager;

internal sealed class UndoEntry
{
	private readonly SimpleUndoEngine m_manager;
	private object m_item;
	private List<object> m_itemIds;

	public UndoEntry(SimpleUndoEngine manager, object item, object child)
	{
		m_manager = manager;
		SetItem(item, child);
	}

	public static bool operator ==(UndoEntry x, UndoEntry y)
	{
		if ((object)x == null)
			return (object)y == null;
		if ((object)y == null)
			return false;

		return x.EqualsHelper(y);
	}

	public static bool operator !=(UndoEntry x, UndoEntry y)
	{
		return !(x == y);
	}

	/// <summary>
	/// Recurses up through Parent: at each level the id of the level below is recorded and that
	/// level becomes the stored item, so m_item ends as the root and the ids run from root to leaf.
	/// Example: root R holds N as id 1 and N holds C as id 7, so an entry for (N, C) stores R with
	/// [1, 7].
	/// </summary>
	private void SetItem(object item, object child)
	{
		if (item == null)
			return;

		m_item = item;
		ISimpleUndoItemNode itemNode = item as ISimpleUndoItemNode;
		if (child != null)
		{
			if (itemNode == null)
				throw new InvalidOperationException();

			object id = itemNode.GetNodeId(child);
			if (m_itemIds == null)
				m_itemIds = new List<object>();
			m_itemIds.Insert(0, id);
		}
		if (itemNode != null)
			SetItem(itemNode.Parent, itemNode);
	}

	public ISimpleUndoItemBase ResolveItem()
	{
		object item = m_item;
		if (m_itemIds != null && m_itemIds.Count != 0)
		{
			ISimpleUndoItemNode itemNode = (ISimpleUndoItemNode)item;
			// Every id but the last must resolve to another node; the last may resolve to any
			// item.
			for (int i = 0; i < m_itemIds.Count - 1; i++)
			{
				object id = m_itemIds[i];
				item = itemNode.GetItem(id);
				itemNode = (ISimpleUndoItemNode)item;
			}
			object lastId = m_itemIds[m_itemIds.Count - 1];
			item = itemNode.GetItem(lastId);
		}
		return (ISimpleUndoItemBase)item;
	}

	private bool EqualsHelper(UndoEntry other)
	{
		if (m_item != other.m_item)
			return false;

		List<object> x = m_itemIds;
		List<object> y = other.m_itemIds;
		if (x == null && y == null)
			return true;
		if (x == null)
			return false;
		if (y == null)
			return false;

		return x.SequenceEqual(y);
	}

	public override bool Equals(object obj)
	{
		UndoEntry other = obj as UndoEntry;
		if (other == null)
			return false;

		return EqualsHelper(other);
	}

	/// <summary>
	/// Throws, so entries cannot serve as keys in hashed collections.
	/// </summary>
	public override int GetHashCode()
	{
		throw new NotSupportedException();
	}
}
