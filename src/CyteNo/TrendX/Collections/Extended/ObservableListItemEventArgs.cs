using System;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the arguments of the event <see cref="ObservableList{T}.ItemInserted"/>
	/// and <see cref="ObservableList{T}.ItemRemoving"/>.
	/// </summary>
	/// <typeparam name="T">The type of the item.</typeparam>
	/// <seealso cref="ObservableList{T}.ItemInserted"/>
	/// <seealso cref="ObservableList{T}.ItemRemoving"/>
	public sealed class ObservableListItemEventArgs<T> : EventArgs
	{
		#region 字段
		/// <summary>
		/// The index of the item.
		/// </summary>
		private readonly int index;
		/// <summary>
		/// The item.
		/// </summary>
		private readonly T item;
		#endregion 字段

		#region 类型
		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableListItemEventArgs{T}" /> class.
		/// </summary>
		/// <param name="index">The index of the item.</param>
		/// <param name="item">The item.</param>
		internal ObservableListItemEventArgs(int index, T item)
		{
			// This is the position in the list at the moment the event is raised.
			this.index = index;
			this.item = item;
		}
		#endregion 类型

		#region 属性
		/// <summary>
		/// Gets the index of the item.
		/// </summary>
		/// <value>The index of the item.</value>
		public int Index
		{
			get
			{
				return this.index;
			}
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <value>The item.</value>
		public T Item
		{
			get
			{
				// For a removing event the item is still in the list at Index when this argument
				// is built.
				return this.item;
			}
		}
		#endregion 属性
	}
}
