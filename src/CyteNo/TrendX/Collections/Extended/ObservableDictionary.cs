using System;
using System.Collections;
using System.Collections.Generic;

namespace CyteNo.TrendX.Collections.Extended
{
	/// <summary>
	/// Represents the dictionary with observer feature. The identifier of an item is its key;
	/// adding, removing and replacing go through the hooks of <see cref="ObservableCollection{T}"/>,
	/// so they are recorded for undo and raise the events.
	/// </summary>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	public class ObservableDictionary<TKey, TValue> : ObservableCollection<TValue>, IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

		/// <summary>
		/// Occurs after an item is added.
		/// </summary>
		public event EventHandler<ObservableDictionaryItemEventArgs<TKey, TValue>> Inserted;

		/// <summary>
		/// Occurs after an item is removed.
		/// </summary>
		public event EventHandler<ObservableDictionaryItemEventArgs<TKey, TValue>> Removed;

		public int Count
		{
			get { return this.items.Count; }
		}

		public ICollection<TKey> Keys
		{
			get { return this.items.Keys; }
		}

		public ICollection<TValue> Values
		{
			get { return this.items.Values; }
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Setting a key that is present removes its value and adds the new one.
		/// </summary>
		public TValue this[TKey key]
		{
			get { return this.items[key]; }
			set
			{
				this.Remove(key);
				this.Add(key, value);
			}
		}

		/// <exception cref="ArgumentException">The key is already present.</exception>
		public void Add(TKey key, TValue value)
		{
			if (this.items.ContainsKey(key))
				throw new ArgumentException();
			this.ProcessInserting(key, value);
			this.items.Add(key, value);
			this.ProcessInserted(key, value);
		}

		public bool Remove(TKey key)
		{
			TValue value;
			if (!this.items.TryGetValue(key, out value))
				return false;
			this.ProcessRemoving(key, value);
			this.items.Remove(key);
			this.ProcessRemoved(key, value);
			return true;
		}

		public void Clear()
		{
			foreach (var key in new List<TKey>(this.items.Keys))
				this.Remove(key);
		}

		public bool ContainsKey(TKey key)
		{
			return this.items.ContainsKey(key);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return this.items.TryGetValue(key, out value);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
		{
			this.Add(item.Key, item.Value);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
		{
			return ((ICollection<KeyValuePair<TKey, TValue>>)this.items).Contains(item);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<TKey, TValue>>)this.items).CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			if (!((ICollection<KeyValuePair<TKey, TValue>>)this.items).Contains(item))
				return false;
			return this.Remove(item.Key);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		protected override void OnInserting(object id, TValue item)
		{
		}

		protected override void OnInserted(object id, TValue item)
		{
			var handler = this.Inserted;
			if (handler != null)
				handler(this, new ObservableDictionaryItemEventArgs<TKey, TValue>((TKey)id, item));
		}

		protected override void OnRemoving(object id, TValue item)
		{
		}

		protected override void OnRemoved(object id, TValue item)
		{
			var handler = this.Removed;
			if (handler != null)
				handler(this, new ObservableDictionaryItemEventArgs<TKey, TValue>((TKey)id, item));
		}
	}
}
