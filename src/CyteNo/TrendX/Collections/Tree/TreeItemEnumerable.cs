using System;
using System.Collections;
using System.Collections.Generic;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 節から見た範囲の、削除されていない節を深さ順に列挙します。
	/// </summary>
	public sealed class TreeItemEnumerable<T> : IEnumerable<TreeItemNode<T>> where T : class, ITreeItem {
		private readonly TreeItemNode<T> current;
		private readonly TreeItemsRange range;

		/// <summary>
		/// 木のルートから見た範囲を列挙します。
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="tree"/>が<c>null</c>です。</exception>
		public TreeItemEnumerable( Tree<T> tree, TreeItemsRange range ) {
			if( tree == null )
				throw new ArgumentNullException( "tree" );
			this.current = tree.Root;
			this.range = range;
		}

		/// <summary>
		/// 反復子が指す節から見た範囲を列挙します。
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="iterator"/>が<c>null</c>です。</exception>
		public TreeItemEnumerable( TreeItemIterator<T> iterator, TreeItemsRange range ) {
			if( iterator == null )
				throw new ArgumentNullException( "iterator" );
			this.current = iterator.Node;
			this.range = range;
		}

		public IEnumerator<TreeItemNode<T>> GetEnumerator( ) {
			var includesCurrent = this.range == TreeItemsRange.CurrentAndChildren || this.range == TreeItemsRange.CurrentAndDescendants;
			var onlyChildren = this.range == TreeItemsRange.Children || this.range == TreeItemsRange.CurrentAndChildren;
			if( includesCurrent && !this.current.IsRemoved )
				yield return this.current;
			for( var node = this.current.Next; node.Depth > this.current.Depth; node = node.Next ) {
				if( node.IsRemoved )
					continue;
				if( onlyChildren && node.Depth != this.current.Depth + 1 )
					continue;
				yield return node;
			}
		}

		IEnumerator IEnumerable.GetEnumerator( ) {
			return this.GetEnumerator( );
		}
	}
}
