using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// Holds items without keeping them alive. A delegate is held by its target, so a handler
	/// lives as long as the object it calls and is not lost with the delegate instance.
	/// </summary>
	public sealed class WeakReferenceCollection<T> : IEnumerable<T> where T : class
	{
		private readonly List<Entry> entries = new List<Entry>();

		public void Add(T item)
		{
			this.entries.Add(new Entry(item));
		}

		/// <summary>
		/// Removes the first entry equal to the item, and every entry whose item is gone.
		/// </summary>
		public bool Remove(T item)
		{
			var index = this.entries.FindIndex(entry => item.Equals(entry.Resolve()));
			if (index >= 0)
				this.entries.RemoveAt(index);
			this.entries.RemoveAll(entry => entry.Resolve() == null);
			return index >= 0;
		}

		/// <summary>
		/// Enumerates a snapshot of the items still alive, so a handler may add or remove items.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			var items = new List<T>();
			foreach (var entry in this.entries)
			{
				var item = entry.Resolve();
				if (item != null)
					items.Add(item);
			}
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private sealed class Entry
		{
			private readonly WeakReference reference;
			private readonly MethodInfo method;
			private readonly T staticItem;

			public Entry(T item)
			{
				var handler = item as Delegate;
				if (handler == null)
				{
					this.reference = new WeakReference(item);
				}
				else if (handler.Target == null)
				{
					this.staticItem = item;
				}
				else
				{
					this.reference = new WeakReference(handler.Target);
					this.method = handler.Method;
				}
			}

			public T Resolve()
			{
				if (this.reference == null)
					return this.staticItem;
				var target = this.reference.Target;
				if (target == null || this.method == null)
					return (T)target;
				return (T)(object)Delegate.CreateDelegate(typeof(T), target, this.method);
			}
		}
	}
}
