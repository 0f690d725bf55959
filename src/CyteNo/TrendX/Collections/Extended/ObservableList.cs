using System;
using System.Collections;
using System.Collections.Generic;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the list with observer feature. The identifier of an item is its index; inserting,
	/// removing and replacing go through the hooks of <see cref="ObservableCollection{T}"/>, so
	/// they are recorded for undo and raise the events.
	/// </summary>
	/// <typeparam name="T">The type of the item.</typeparam>
	public class ObservableList<T> : ObservableCollection<T>, IList<T>
	{
		private readonly List<T> items = new List<T>();

		/// <summary>
		/// Occurs after an item is inserted.
		/// </summary>
		public event EventHandler<ObservableListItemEventArgs<T>> ItemInserted;

		/// <summary>
		/// Occurs before an item is removed, while it is still in the list.
		/// </summary>
		public event EventHandler<ObservableListItemEventArgs<T>> ItemRemoving;

		public int Count
		{
			get { return this.items.Count; }
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Replacing an item removes the old one and inserts the new one at the same index.
		/// </summary>
		public T this[int index]
		{
			get { return this.items[index]; }
			set
			{
				this.RemoveAt(index);
				this.Insert(index, value);
			}
		}

		public void Add(T item)
		{
			this.Insert(this.items.Count, item);
		}

		public void Insert(int index, T item)
		{
			if ((index < 0) || (this.items.Count < index))
				throw new ArgumentOutOfRangeException("index");
			this.ProcessInserting(index, item);
			this.items.Insert(index, item);
			this.ProcessInserted(index, item);
		}

		public void RemoveAt(int index)
		{
			var item = this.items[index];
			this.ProcessRemoving(index, item);
			this.items.RemoveAt(index);
			this.ProcessRemoved(index, item);
		}

		public bool Remove(T item)
		{
			var index = this.items.IndexOf(item);
			if (index < 0)
				return false;
			this.RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Removes the items from the last one on, so each index stays valid for undo.
		/// </summary>
		public void Clear()
		{
			for (int i = this.items.Count - 1; i >= 0; i--)
				this.RemoveAt(i);
		}

		public int IndexOf(T item)
		{
			return this.items.IndexOf(item);
		}

		public bool Contains(T item)
		{
			return this.items.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			this.items.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		protected override void OnInserting(object id, T item)
		{
		}

		protected override void OnInserted(object id, T item)
		{
			var handler = this.ItemInserted;
			if (handler != null)
				handler(this, new ObservableListItemEventArgs<T>((int)id, item));
		}

		protected override void OnRemoving(object id, T item)
		{
			var handler = this.ItemRemoving;
			if (handler != null)
				handler(this, new ObservableListItemEventArgs<T>((int)id, item));
		}

		protected override void OnRemoved(object id, T item)
		{
		}
	}
}
