using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the list with observer and simple undo-redo feature. This list will notifies observers when the item is
	/// inserted, removed (and canceled) or changed.
	/// </summary>
	[SuppressMessage( "Microsoft.Maintainability" , "CA1506:AvoidExcessiveClassCoupling" , Justification = "undoable" )]
	public class UndoableValueList<T> : ObservableValueList<T>, ISimpleUndoItemNode, ISimpleUndoContainerItem where T : new()
	{
		#region 字段
		/// <summary>
		/// The undo engine.
		/// </summary>
		private SimpleUndoEngine undoEngine;
		/// <summary>
		/// The undo parent.
		/// </summary>
		private ISimpleUndoItemNode undoParent;
		#endregion 字段

		#region 属性
		/// <summary>
		/// Gets the undo engine to implement simple undo feature.
		/// </summary>
		/// <value>The undo engine.</value>
		public SimpleUndoEngine UndoEngine
		{
			get
			{
				return this.undoEngine;
			}
		}
		#endregion 属性

		#region 方法
		/// <summary>
		/// Sets the undo engine to implement simple undo feature.
		/// </summary>
		/// <exception cref="InvalidOperationException">Undo was already set up.</exception>
		public void SetupUndo(SimpleUndoEngine undoEngine, ISimpleUndoItemNode undoItemParent)
		{
			// Attaching a second engine throws; passing null detaches the current one, and the
			// parent is replaced in either case.
			if ((this.undoEngine != null) && (undoEngine != null))
				throw (new InvalidOperationException());
			this.undoEngine = undoEngine;
			this.undoParent = undoItemParent;
		}

		/// <summary>
		/// Records the modification of the current list.
		/// </summary>
		/// <param name="item">The item that is raising the event.</param>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		protected sealed override void RecordItem(object item, object id)
		{
			// Validate the undo engine
			if (this.UndoEngine == null)
				// Terminate the method.
				return;
			// Call function to record this node modification
			this.UndoEngine.RecordItem(this, null, id);
		}

		/// <summary>
		/// Records the operations that adds an item.
		/// </summary>
		/// <param name="item">The item that is inserting. If this value is null, it indicates that
		/// the item is not created by user operation.</param>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		protected sealed override void RecordInsertingItem(object item, object id)
		{
			// Validate the undo engine
			if (this.UndoEngine == null)
				// Terminate the method.
				return;
			// Call function to record this node modification
			this.UndoEngine.RecordInsertingItem(this, id);
		}

		/// <summary>
		/// Records the operations that removes an item.
		/// </summary>
		/// <param name="item">The item that is removing. If this value is null, it indicates that
		/// the item is not created by user operation.</param>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		protected sealed override void RecordRemovingItem(object item, object id)
		{
			// Validate the undo engine
			if (this.UndoEngine == null)
				// Terminate the method.
				return;
			// Call function to record this node modification
			this.UndoEngine.RecordRemovingItem(this, id);
		}

		#region ISimpleUndoNode Members

		ISimpleUndoItemNode ISimpleUndoItemNode.Parent
		{
			get
			{
				return this.undoParent;
			}
		}

		/// <summary>
		/// Value items have no child nodes, so asking for a node id always throws.
		/// </summary>
		object ISimpleUndoItemNode.GetNodeId(object item)
		{
			throw (new InvalidOperationException());
		}

		object ISimpleUndoItemNode.GetItem(object nodeId)
		{
			// Lookup by node id is likewise unsupported, since items are never addressed as nodes.
			throw (new InvalidOperationException());
		}
		#endregion
		#region ISimpleUndoItem Members

		bool ISimpleUndoContainerItem.BackupItem(object id, List<object> data, bool removes)
		{
			// If the identifier is an index
			if (id is int)
			{
				// Get the item identifier
				var itemId = (int)id;
				// Get the item in the collection that index indicated by identifier.
				var item = this[itemId];
				// Record the item
				data.Add(item);
				// If the operation is removing
				if (removes)
				{
					// Remove item
					this.RemoveAt(itemId);
				}
				// Terminate the method.
				return true;
			}
			// Otherwise, the identifier is not handled by this collection.
			return false;
		}

		bool ISimpleUndoContainerItem.RestoreItem(object id, object[] data, ref int index)
		{
			// If the id is a item identifier
			if (id is int)
			{
				// Get item identifier
				var itemId = (int)id;
				// Get item from data array and advance the index
				var item = (T)data[index++];
				// Insert the item and terminate the method.
				this.Insert(itemId, item);
				// Return true
				return true;
			}
			// Return false
			return false;
		}
		#endregion
		#endregion 方法
	}
}
