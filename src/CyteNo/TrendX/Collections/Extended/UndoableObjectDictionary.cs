using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the dictionary with observer and simple undo-redo feature. This dictionary will raise the event
	/// when the item is inserted, removed (and canceled) or changed. The types of the values
	/// in this dictionary must be derived from <see cref="ObservableObjectCollectionItem{T}"/>.
	/// </summary>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	[SuppressMessage( "Microsoft.Maintainability" , "CA1506:AvoidExcessiveClassCoupling" , Justification = "Undoable" )]
	public class UndoableObjectDictionary<TKey, TValue> : ObservableObjectDictionary<TKey, TValue>, ISimpleUndoItemNode, ISimpleUndoContainerItem where TValue : ObservableObjectCollectionItem<TValue>, ISimpleUndoItem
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
			// Replacing an existing engine with another throws, but passing null is allowed, so an
			// engine can be detached and a new one attached later.
			if ((this.undoEngine != null) && (undoEngine != null))
				throw (new InvalidOperationException());
			this.undoEngine = undoEngine;
			this.undoParent = undoItemParent;
		}

		/// <summary>
		/// Records the item that is raising the event.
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
			var value = (TValue)item;
			// The value is found by reference equality, scanning linearly. First throws
			// InvalidOperationException if the item is not in the dictionary.
			return this.First((pair) =>
				{
					return pair.Value == value;
				}).Key;
		}

		object ISimpleUndoItemNode.GetItem(object nodeId)
		{
			// The node id is the dictionary key, so this throws KeyNotFoundException when the key
			// is absent.
			return this[(TKey)nodeId];
		}
		#endregion
		#region ISimpleUndoItem Members

		bool ISimpleUndoContainerItem.BackupItem(object id, List<object> data, bool removes)
		{
			// If the identifier is a key
			if (id is TKey)
			{
				// Get the key
				var key = (TKey)id;
				// Get the item in the collection indicated by the key.
				var item = this[key];
				// If item is null, a null is recorded.
				if (item == null)
				{
					// A null slot is written as a single null entry with no backup data, and
					// RestoreItem reads exactly that one entry back.
					data.Add(null);
				}
				// Otherwise, record the type of the item and back up the item.
				else
				{
					// The concrete type is written before the item's own data, so RestoreItem can
					// construct the right subtype before reading the data that follows.
					data.Add(item.GetType());
					// Get the item as the undo item
					var dataItem = (ISimpleUndoItem)item;
					// Back up the item.
					dataItem.Backup(null, true, data);
				}
				// If the method is removing
				if (removes)
				{
					// Remove item
					this.Remove(key);
				}
				// Terminate the method
				return true;
			}
			// Otherwise, the identifier is not handled by this collection.
			return false;
		}

		/// <summary>
		/// The reading order must match BackupItem exactly: first the type, then the item's own
		/// data. The index is advanced past everything consumed.
		/// </summary>
		bool ISimpleUndoContainerItem.RestoreItem(object id, object[] data, ref int index)
		{
			// If the id is a key
			if (id is TKey)
			{
				// Get the key.
				var key = (TKey)id;
				// Initialize value.
				TValue value = default(TValue);
				// Get the type of the value
				var type = (Type)data[index++];
				// If type is not null
				if (type != null)
				{
					// Get the default constructor and invoke to create a brand new value.
					var constructor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new Type[0], null);
					// Restored item types need a public parameterless constructor; otherwise the
					// constructor is null and Invoke throws NullReferenceException.
					value = (TValue)constructor.Invoke(null);
					// Get the value as the item
					var dataValue = (ISimpleUndoItem)value;
					// Restore the value
					dataValue.Restore(null, true, data, ref index);
				}
				// Insert the value back.
				this.Add(key, value);
				// Return true
				return true;
			}
			// Otherwise, the identifier is not handled by this collection.
			return false;
		}
		#endregion
		#endregion 方法
	}
}
