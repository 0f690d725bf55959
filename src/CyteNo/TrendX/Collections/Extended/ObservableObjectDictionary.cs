using System.Diagnostics.CodeAnalysis;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the dictionary with observer feature. This dictionary will raise the event when the item is
	/// inserted, removed (and canceled) or changed. The types of the values in this dictionary
	/// must be derived from <see cref="ObservableObjectCollectionItem{T}"/>.
	/// </summary>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	[SuppressMessage( "Microsoft.Maintainability" , "CA1506:AvoidExcessiveClassCoupling" , Justification = "Observable" )]
	public class ObservableObjectDictionary<TKey, TValue> : ObservableDictionary<TKey, TValue> where TValue : ObservableObjectCollectionItem<TValue>
	{
		#region 方法
		/// <summary>
		/// Performs the actions as accompanied operations when the item is actually inserted into the collection.
		/// </summary>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		/// <param name="item">The item that is actually inserted.</param>
		protected override void OnInserted(object id, TValue item)
		{
			// Set owner of item to this collection
			item.Collection = this;
			// The owner is assigned before the base hook runs, so listeners notified there already
			// see the item attached to this dictionary.
			base.OnInserted(id, item);
		}

		/// <summary>
		/// Performs the actions as accompanied operations when the item is actually removed from the collection.
		/// </summary>
		/// <param name="id">The identifier of the item. If identifier is set to null, it indicates that
		/// the item is raising operations normally and it is not created by undo or redo.</param>
		/// <param name="item">The item that is actually removed.</param>
		protected override void OnRemoving(object id, TValue item)
		{
			// The base hook runs while the item still has its owner, so removing listeners can
			// still reach the collection through it; ownership is cleared only afterwards.
			base.OnRemoving(id, item);
			// Set owner of item to null
			item.Collection = null;
		}
		#endregion 方法
	}
}
