using System;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the arguments of the event <see cref="ObservableDictionary{TKey,TValue}.ItemInserted"/>
	/// and <see cref="ObservableDictionary{TKey,TValue}.ItemRemoving"/>.
	/// </summary>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	/// <seealso cref="ObservableDictionary{TKey,TValue}.ItemInserted"/>
	/// <seealso cref="ObservableDictionary{TKey,TValue}.ItemRemoving"/>
	public sealed class ObservableDictionaryItemEventArgs<TKey, TValue> : EventArgs
	{
		#region 字段
		/// <summary>
		/// The key of the item.
		/// </summary>
		private readonly TKey key;
		/// <summary>
		/// The value of the item.
		/// </summary>
		private readonly TValue value;
		#endregion 字段

		#region 类型
		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableDictionaryItemEventArgs{TKey,TValue}" /> class.
		/// </summary>
		/// <param name="key">The key of the item.</param>
		/// <param name="value">The value of the item.</param>
		internal ObservableDictionaryItemEventArgs(TKey key, TValue value)
		{
			// Both fields are readonly, so a handler sees the key and value exactly as they were
			// when the event was raised.
			this.key = key;
			this.value = value;
		}
		#endregion 类型

		#region 属性
		/// <summary>
		/// Gets the key of the item.
		/// </summary>
		/// <value>The key of the item.</value>
		public TKey Key
		{
			get
			{
				// The key is returned as stored at construction and is never updated afterwards.
				return this.key;
			}
		}

		/// <summary>
		/// Gets the value of the item.
		/// </summary>
		/// <value>The value of the item.</value>
		public TValue Value
		{
			get
			{
				// For a removing event this is still the value held under the key, because the
				// argument is built before the item leaves the dictionary.
				return this.value;
			}
		}
		#endregion 属性
	}
}
