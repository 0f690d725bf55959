using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the list with observer and simple undo-redo feature. This list will notifies observers when the item is
	/// inserted, removed (and canceled) or changed. The types of the items
	/// in this collection must be derived from <see cref="ObservableObjectCollectionItem{T}"/>.
	/// </summary>
	/// <typeparam name="T">The type of the item.</typeparam>
	[SuppressMessage( "Microsoft.Maintainability" , "CA1506:AvoidExcessiveClassCoupling" , Justification = "Undoable" )]
	public class UndoableObjectList<T> : ObservableObjectList<T>, ISimpleUndoItemNode, ISimpleUndoContainerItem where T : ObservableObjectCollectionItem<T>, ISimpleUndoItem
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
		/// <exception cref="InvalidOperationException">An undo engine is already set up.</exception>
		public void SetupUndo(SimpleUndoEngine undoEngine, ISimpleUndoItemNode undoItemParent)
		{
			// An engine cannot be replaced directly; set it to null first to detach, then attach a
			// new one.
			if ((this.undoEngine != null) && (undoEngine != null))
				throw (new InvalidOperationException());
			this.undoEngine = undoEngine;
			this.undoParent = undoItemParent;
		}

		/// <summary>
		/// Records the item. This function can only be called once after a change begins.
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
			// Call function to record the modification of the current node.
			this.UndoEngine.RecordItem(this, item, id);
		}

		/// <summary>
		/// Records the operations that adds an item. This function or <see cref="RecordRemovingItem"/> can only
		/// be called once after a change begins.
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
			// Call function to record the modification of the current node.
			this.UndoEngine.RecordInsertingItem(this, id);
		}

		/// <summary>
		/// Records the operations that removes an item. This function or <see cref="RecordInsertingItem"/> can only
		/// be called once after a change begins.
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
			// Call function to record the modification of the current node.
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

		object ISimpleUndoItemNode.GetNodeId(object item)
		{
			// The node id is the current position, so it changes whenever earlier items are
			// inserted or removed. An item that is not found throws.
			var index = this.IndexOf((T)item);
			if (index != -1)
				return index;
			throw (new InvalidOperationException());
		}

		object ISimpleUndoItemNode.GetItem(object nodeId)
		{
			// The id is the list index; an index out of range throws from the indexer.
			return this[(int)nodeId];
		}
		#endregion
		#region ISimpleUndoItem Members

		bool ISimpleUndoContainerItem.BackupItem(object id, List<object> data, bool removes)
		{
			// If the identifier is an index
			if (id is int)
			{
				// Get the item identifer.
				var itemId = (int)id;
				// Get the item in the collection indicated by the index.
				var item = this[itemId];
				// If item is null, a null is recorded.
				if (item == null)
				{
					// A null item is recorded as one null entry with nothing after it.
					data.Add(null);
				}
				// Otherwise, record the type of the item and back up the item.
				else
				{
					// The type is written first, then the item's backup, which is the order
					// RestoreItem reads them in.
					data.Add(item.GetType());
					// Get the item as the specific type item
					var dataItem = (ISimpleUndoItem)item;
					// Backup the item.
					dataItem.Backup(null, true, data);
				}
				// If the method is removing
				if (removes)
				{
					// Remove item.
					this.RemoveAt(itemId);
				}
				// Terminate the method
				return true;
			}
			// Otherwise, the identifier is not handled by this collection.
			return false;
		}

		/// <summary>
		/// This reads the type, then the item data, advancing the shared index past everything it
		/// consumes, so later entries stay aligned.
		/// </summary>
		bool ISimpleUndoContainerItem.RestoreItem(object id, object[] data, ref int index)
		{
			// If the identifier is an index
			if (id is int)
			{
				// Get the item identifier
				var itemId = (int)id;
				// Initialize the item to restore.
				T item = default(T);
				// Get the type of the item
				var type = (Type)data[index++];
				// If type is not null
				if (type != null)
				{
					// Get the default constructor and invoke to create a brand new value.
					var constructor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new Type[0], null);
					// The recorded type must have a public parameterless constructor, or the
					// constructor lookup returns null and this throws.
					item = (T)constructor.Invoke(null);
					// Get the value as the item
					var dataItem = (ISimpleUndoItem)item;
					// Restore the item.
					dataItem.Restore(null, true, data, ref index);
				}
				// Insert the brand new item back and terminate the method.
				this.Insert(itemId, item);
				// The item goes back at its recorded index. This only lands correctly if later
				// operations were undone first.
				return true;
			}
			// Otherwise, the identifier is not handled by this collection.
			return false;
		}
		#endregion
		#endregion 方法
	}
}
