using System;
using System.Collections.Generic;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// キーごとに作成した資源を、決められた数まで保持します。数を超えると、最も長く使われていない値を破棄します。
	/// </summary>
	/// <remarks>
	/// キーは <see cref="EqualityComparer{T}.Default"/> で比べます（<see cref="IEquatable{T}"/> だけを実装したキーも使えます）。
	/// 同期は呼び出し側で行います。
	/// </remarks>
	/// <typeparam name="TKey">キーの型。</typeparam>
	/// <typeparam name="TValue">値の型。</typeparam>
	public sealed class ResourceCacher<TKey, TValue> : IDisposable
		where TValue : ResourceCacherValue
	{
		readonly int capacity;
		readonly Func<TKey, TValue> create;
		readonly LinkedList<KeyValuePair<TKey, TValue>> entries = new LinkedList<KeyValuePair<TKey, TValue>>();
		readonly IEqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;

		/// <summary>保持する数と値の作成方法を指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="capacity">保持する値の最大数。</param>
		/// <param name="create">キーから値を作成するメソッド。</param>
		public ResourceCacher(int capacity, Func<TKey, TValue> create)
		{
			this.capacity = System.Math.Max(1, capacity);
			this.create = create;
		}

		/// <summary>キーの値を取得します。保持していなければ作成して保持します。</summary>
		/// <param name="key">キー。</param>
		public TValue GetValue(TKey key)
		{
			return this.GetValue(key, null);
		}

		/// <summary>キーの値を取得します。保持していなければ作成して保持します。</summary>
		/// <param name="key">キー。</param>
		/// <param name="create">値を作成するメソッド。<see langword="null"/> なら初期化で指定したメソッド。</param>
		public TValue GetValue(TKey key, Func<TKey, TValue> create)
		{
			for (var node = this.entries.First; node != null; node = node.Next)
			{
				if (!this.comparer.Equals(node.Value.Key, key))
					continue;

				// 使われた値を先頭へ移し、最も長く使われていない値を末尾に残します。
				this.entries.Remove(node);
				this.entries.AddFirst(node);
				return node.Value.Value;
			}

			// 値を作る前に空きを作ります（作成が破棄された値の資源を使い回すことがあります）。
			while (this.entries.Count >= this.capacity)
			{
				var last = this.entries.Last;
				this.entries.RemoveLast();
				if (last.Value.Value != null)
					last.Value.Value.Dispose();
			}

			var value = (create ?? this.create)(key);
			this.entries.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
			return value;
		}

		/// <summary>保持しているすべての値を破棄します。</summary>
		public void Dispose()
		{
			foreach (var entry in this.entries)
			{
				if (entry.Value != null)
					entry.Value.Dispose();
			}
			this.entries.Clear();
		}
	}
}
