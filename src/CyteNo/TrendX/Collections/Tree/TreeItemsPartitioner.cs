using System;
using System.Collections.Concurrent;
using System.Linq;

using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// <see cref="ITreeItem"/>の<see cref="Partitioner{TSource}"/>を作成します。
	/// </summary>
	public static class TreeItemsPartitioner {
		/// <summary>
		/// <paramref name="tree"/>の<paramref name="range"/>から<see cref="ITreeItem"/>の<see cref="Partitioner{TSource}"/>を作成します。
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="tree"/>が<c>null</c>です。</exception>
		public static Partitioner<T> Create<T>(Tree<T> tree, TreeItemsRange range) where T : class, ITreeItem {
			// Items come out in the order the enumerable walks the range, and they are read lazily
			// only when the partitioner hands out chunks, so the tree should not change while
			// partitions are consumed.
			var items = new TreeItemEnumerable<T>(tree, range).Select(node => node.Item);
			// The two numbers are chunk sizing arguments passed to ChunkPartitioner; the same pair
			// is used in every overload here, so change them together.
			return ChunkPartitioner.Create(items, 100, 1000);
		}

		/// <summary>
		/// <paramref name="iterator"/>の<paramref name="range"/>から<see cref="ITreeItem"/>の<see cref="Partitioner{TSource}"/>を作成します。
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="iterator"/>が<c>null</c>です。</exception>
		public static Partitioner<T> Create<T>(TreeItemIterator<T> iterator, TreeItemsRange range) where T : class, ITreeItem {
			// Same as the tree overload, but the walk starts from the given iterator instead of
			// the whole tree.
			var items = new TreeItemEnumerable<T>(iterator, range).Select(node => node.Item);
			return ChunkPartitioner.Create(items, 100, 1000);
		}
	}
}
