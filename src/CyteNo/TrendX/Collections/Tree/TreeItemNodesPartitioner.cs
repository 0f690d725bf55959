using System;
using System.Collections.Concurrent;

using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// <see cref="TreeItemNode{T}"/>の<see cref="Partitioner{TSource}"/>を作成します。
	/// </summary>
	public static class TreeItemNodesPartitioner {
		/// <summary>
		/// <paramref name="tree"/>の<paramref name="range"/>から<see cref="TreeItemNode{T}"/>の<see cref="Partitioner{TSource}"/>を作成します。
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="tree"/>が<c>null</c>です。</exception>
		public static Partitioner<TreeItemNode<T>> Create<T>(Tree<T> tree, TreeItemsRange range) where T : class, ITreeItem {
			// Nodes are partitioned directly rather than projected to items, so workers can reach
			// each node's position in the structure.
			var enumerable = new TreeItemEnumerable<T>(tree, range);
			// The explicit type argument selects the node element type; keep the same chunk sizing
			// as the items partitioner so both split work alike.
			return ChunkPartitioner.Create<TreeItemNode<T>>(enumerable, 100, 1000);
		}

		/// <summary>
		/// <paramref name="iterator"/>の<paramref name="range"/>から<see cref="TreeItemNode{T}"/>の<see cref="Partitioner{TSource}"/>を作成します。
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="iterator"/>が<c>null</c>です。</exception>
		public static Partitioner<TreeItemNode<T>> Create<T>(TreeItemIterator<T> iterator, TreeItemsRange range) where T : class, ITreeItem {
			// Same as the tree overload, starting the walk from the iterator.
			var enumerable = new TreeItemEnumerable<T>(iterator, range);
			return ChunkPartitioner.Create<TreeItemNode<T>>(enumerable, 100, 1000);
		}
	}
}
