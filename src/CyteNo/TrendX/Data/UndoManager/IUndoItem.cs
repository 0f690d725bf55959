/*
 * Defines contracts for writing state into a shared list and reading it back from an array, plus a
 * parent-linked node that maps items to ids and back.
 */
using System.Collections.Generic;

internal enum UndoItemState
{
	Initial = 0,
	Backed = 1,
	Restored = 2,
}

namespace CyteNo.TrendX.Data.UndoManager
{
	public interface ISimpleUndoItemNode
	{
		ISimpleUndoItemNode Parent { get; }
		object GetNodeId(object item);
		object GetItem(object nodeId);
	}

	public interface ISimpleUndoItemBase
	{
	}

	public interface ISimpleUndoItem : ISimpleUndoItemBase
	{
		bool Backup(object id, bool reserved, List<object> data);
		/// <summary>
		/// Passing index by reference lets successive calls read consecutive entries of one array.
		/// </summary>
		bool Restore(object id, bool reserved, object[] data, ref int index);
	}

	public interface ISimpleUndoContainerItem : ISimpleUndoItemBase
	{
		bool BackupItem(object id, List<object> data, bool removes);
		bool RestoreItem(object id, object[] data, ref int index);
	}
}
