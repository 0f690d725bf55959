namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the list with observer feature. This list will raise the event when the item is
	/// inserted, removed (and canceled) or changed. The types of the items must be derived from <see cref="ObservableObjectCollectionItem{T}"/>.
	/// </summary>
	/// <typeparam name="T">The type of the item.</typeparam>
	public class ObservableObjectList<T> : ObservableList<T> where T : ObservableObjectCollectionItem<T>
	{
		#region 方法
		/// <summary>
		/// Performs the actions as accompanied operations when the item is actually inserted into the collection.
		/// </summary>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		/// <param name="item">The item that is actually inserted.</param>
		protected override void OnInserted(object id, T item)
		{
			// Set owner of item to this collection
			item.Collection = this;
			// The owner is set first, so listeners on the insert hook see the item already
			// attached to this list.
			base.OnInserted(id, item);
		}

		/// <summary>
		/// Performs the actions as accompanied operations when the item is actually removed from the collection.
		/// </summary>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		/// <param name="item">The item that is actually removed.</param>
		protected override void OnRemoving(object id, T item)
		{
			// Listeners run while the item is still owned by this list; ownership is cleared only
			// after the base hook returns.
			base.OnRemoving(id, item);
			// Set owner of item to null
			item.Collection = null;
		}
		#endregion 方法
	}
}
