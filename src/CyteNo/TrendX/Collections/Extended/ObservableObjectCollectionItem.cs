using System;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the base class of the objects that can be stored into the <see cref="ObservableObjectDictionary{TKey,TValue}"/>.
	/// This class cannot be inherited. Inherited classes of <see cref="ObservableObjectDictionary{TKey,TValue}"/> should be
	/// inherited from this class instead.
	/// </summary>
	/// <typeparam name="T">The inherited class that is inherited from <see cref="ObservableObjectCollectionItem{T}"/>.</typeparam>
	/// <remarks>
	/// <para>The inherited classes of this class must overload <see cref="ObservableObjectCollectionItem{T}.GetHashCode()"/>,
	/// otherwise the behaviors of <see cref="ObservableObjectDictionary{TKey,TValue}"/> and <see cref="ObservableObjectList{T}"/>
	/// may not be normal or has a strange performance.</para>
	/// </remarks>
	public abstract class ObservableObjectCollectionItem<T> where T : ObservableObjectCollectionItem<T>
	{
		#region 字段
		/// <summary>
		/// The collection.
		/// </summary>
		private ObservableCollection<T> collection;
		/// <summary>
		/// The in change. If set to <c>true</c>, the object is in change.
		/// </summary>
		private bool inChange;
		#endregion 字段

		#region 属性
		/// <summary>
		/// Gets the collection of the current item.
		/// </summary>
		/// <value>The collection of the current item. If the current item does not belongs to a collection, null is returned.</value>
		public ObservableCollection<T> Collection
		{
			get
			{
				// This is null while the item belongs to no collection; the observable collections
				// set it on insert and clear it on remove.
				return this.collection;
			}
			internal set
			{
				// Only the owning collections assign this, in their insert and remove hooks, so an
				// item is tied to at most one collection at a time.
				this.collection = value;
			}
		}
		#endregion 属性

		#region 方法
		/// <summary>
		/// Notifies the collection containing the current item that the current item begins to change.
		/// </summary>
		/// <param name="id">The identifier of the change.</param>
		private void OnChanged(object id)
		{
			// If the current item does not belongs to a collection, terminate the function.
			if (this.Collection == null)
				// Terminate the function.
				return;
			// Call the collection's method to raise the event.
			this.Collection.Record((T)this, id);
		}

		/// <summary>
		/// Notifies the collection containing the current item that the current item has been changed.
		/// </summary>
		private void OnChanged()
		{
			// If the current item does not belongs to a collection, terminate the function.
			if (this.Collection == null)
				// Terminate the function.
				return;
			// Call the collection's method to raise the event.
			this.Collection.NotifyChanged();
		}

		/// <summary>
		/// Notifies the collection containing the current item, that the state (including contents)
		/// of the current item has been changed.
		/// </summary>
		/// <remarks>
		/// <para>If current item does not belongs to any collection, this function does nothing.</para>
		/// </remarks>
		protected void RaiseChanged()
		{
			// The call is routed through the private overload, so nothing is sent while the item
			// has no collection.
			this.OnChanged();
		}

		/// <summary>
		/// Begins a change of the current item.
		/// </summary>
		/// <param name="id">The identifier of the change.</param>
		/// <exception cref="InvalidOperationException">The current item is already in change.</exception>
		protected void BeginChange(object id)
		{
			// If the current item does not belongs to a collection
			if (this.Collection == null)
				// Terminate the function.
				return;
			// Changes cannot nest: a second BeginChange before EndChange throws, because the
			// collection expects exactly one begin for each end.
			if (this.inChange)
				throw (new InvalidOperationException());
			// The flag is set before the collection is notified, so a failure inside notification
			// still leaves the item marked as in change.
			this.inChange = true;
			this.OnChanged(id);
		}

		/// <summary>
		/// Ends the change of the current item.
		/// </summary>
		/// <exception cref="InvalidOperationException">The current item is not in change.</exception>
		protected void EndChange()
		{
			// A detached item skips the in-change check, mirroring BeginChange, which records
			// nothing when there is no collection.
			if (this.Collection == null)
				return;
			if (!this.inChange)
				throw (new InvalidOperationException());
			// The flag is cleared in finally, so a throwing listener cannot leave the item stuck
			// in change and block every later BeginChange.
			try
			{
				this.OnChanged();
			}
			finally
			{
				this.inChange = false;
			}
		}
		#endregion 方法
	}
}
