namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the dictionary with observer feature. This dictionary will raise the event when the item is
	/// inserted, removed (and canceled) or changed. The identifier and objects in this dictionary
	/// must be derived from <see cref="ObservableObjectCollectionItem{T}"/>. An object identifier is
	/// unique in this dictionary.
	/// </summary>
	/// <typeparam name="T">The type of the object.</typeparam>
	public class ObservableObjectMap<T> : ObservableObjectDictionary<uint, T> where T : ObservableObjectCollectionItem<T>
	{
		#region 字段
		/// <summary>
		/// The object identifier allocator.
		/// </summary>
		private readonly ObservableDictionaryIdProvider<T> idAllocator;
		#endregion 字段
		#region 类型
		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableObjectMap{T}" /> class.
		/// </summary>
		public ObservableObjectMap()
		{
			// The allocator is handed this map so it can choose ids that no current key uses.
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
