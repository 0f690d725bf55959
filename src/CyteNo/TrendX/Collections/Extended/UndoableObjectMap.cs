using System.Diagnostics.CodeAnalysis;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the dictionary with observer and simple undo-redo feature. This dictionary will raise the event
	/// when the item is inserted, removed (and canceled) or changed. The identifier and objects in this dictionary
	/// must be derived from <see cref="ObservableObjectCollectionItem{T}"/>. An object identifier is
	/// unique in this dictionary.
	/// </summary>
	/// <typeparam name="T">The type of the object.</typeparam>
	[SuppressMessage( "Microsoft.Maintainability" , "CA1506:AvoidExcessiveClassCoupling" , Justification = "Undoable" )]
	public class UndoableObjectMap<T> : UndoableObjectDictionary<uint, T> where T : ObservableObjectCollectionItem<T>, ISimpleUndoItem
	{
		#region 字段
		/// <summary>
		/// The object identifier allocator.
		/// </summary>
		private readonly ObservableDictionaryIdProvider<T> idAllocator;
		#endregion 字段

		#region 类型
		/// <summary>
		/// Initializes a new instance of the <see cref="UndoableObjectMap{T}" /> class.
		/// </summary>
		public UndoableObjectMap()
		{
			// The allocator is given this map so newly allocated ids avoid keys already present,
			// including keys re-added by undo.
			this.idAllocator = new ObservableDictionaryIdProvider<T>(this);
		}
		#endregion 类型

		#region 方法
		/// <summary>
		/// Adds the specified value to the collection with a newly allocated identifier.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The identifier of the item.</returns>
		public uint Add(T value)
		{
			// Get an identifier.
			var id = this.idAllocator.GetNextId();
			// Insert the item.
			this.Add(id, value);
			// Return the identifier.
			return id;
		}
		#endregion 方法
	}
}
