using System;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// <see cref="Tree{T}"/>の節を指し、木を移動しながら項目を挿入または削除します。
	/// </summary>
	/// <remarks>
	/// 移動はスコープの中に限られます。スコープは先頭の節とその子孫からなり、既定ではルートです。
	/// <see cref="SeekNext"/>と<see cref="SeekPrevious"/>はスコープの先頭を挟んで循環し、先頭に戻った時に<c>false</c>を返します。
	/// 削除されてアンドゥーのために残っている節も訪れます。
	/// </remarks>
	public class TreeItemIterator<T> where T : class, ITreeItem {
		private readonly Tree<T> tree;
		private TreeItemNode<T> node;
		private TreeItemNode<T> scope;

		/// <summary>
		/// 木のルートを指す反復子を初期化します。
		/// </summary>
		public TreeItemIterator( Tree<T> tree )
			: this( tree, tree.Root ) {
		}

		/// <summary>
		/// 木の指定した節を指す反復子を初期化します。
		/// </summary>
		public TreeItemIterator( Tree<T> tree, TreeItemNode<T> node ) {
			this.tree = tree;
			this.node = node;
			this.scope = tree.Root;
		}

		public Tree<T> Tree {
			get { return this.tree; }
		}

		public TreeItemNode<T> Node {
			get { return this.node; }
		}

		public T Item {
			get { return this.node.Item; }
		}

		public int Depth {
			get { return this.node.Depth; }
		}

		public bool IsRemoved {
			get { return this.node.IsRemoved; }
		}

		/// <summary>
		/// 同じ位置とスコープを持つ反復子を作成します。
		/// </summary>
		public virtual TreeItemIterator<T> Clone( ) {
			return (TreeItemIterator<T>)this.MemberwiseClone( );
		}

		public void Seek( TreeItemNode<T> node ) {
			this.node = node;
		}

		public void Seek( TreeItemIterator<T> iterator ) {
			this.node = iterator.node;
		}

		/// <summary>
		/// スコープを解除し、ルートへ移動します。
		/// </summary>
		public void SeekRoot( ) {
			this.scope = this.tree.Root;
			this.node = this.scope;
		}

		/// <summary>
		/// 現在の節とその子孫をスコープにします。
		/// </summary>
		public void SetScope( ) {
			this.scope = this.node;
		}

		/// <summary>
		/// スコープを木全体に戻します。位置は変わりません。
		/// </summary>
		public void ResetScope( ) {
			this.scope = this.tree.Root;
		}

		/// <summary>
		/// 深さ順で次の節へ移動します。スコープの終わりではスコープの先頭へ戻り、<c>false</c>を返します。
		/// </summary>
		public bool SeekNext( ) {
			var next = this.node.Next;
			if( next.Depth <= this.scope.Depth ) {
				this.node = this.scope;
				return false;
			}
			this.node = next;
			return true;
		}

		/// <summary>
		/// 深さ順で前の節へ移動します。スコープの先頭からは最後の節へ移り、最初の節からは先頭へ戻って<c>false</c>を返します。
		/// </summary>
		public bool SeekPrevious( ) {
			if( this.node == this.scope ) {
				var last = LastDescendant( this.scope );
				if( last == this.scope )
					return false;
				this.node = last;
				return true;
			}
			var previous = this.node.Previous;
			this.node = previous;
			return previous != this.scope;
		}

		public bool SeekChild( ) {
			var next = this.node.Next;
			if( next.Depth != this.node.Depth + 1 )
				return false;
			this.node = next;
			return true;
		}

		public bool SeekLastChild( ) {
			if( !this.SeekChild( ) )
				return false;
			while( this.node.NextSibling != null )
				this.node = this.node.NextSibling;
			return true;
		}

		public bool SeekNextSibling( ) {
			if( this.node == this.scope || this.node.NextSibling == null )
				return false;
			this.node = this.node.NextSibling;
			return true;
		}

		public bool SeekPreviousSibling( ) {
			if( this.node == this.scope || this.node.PreviousSibling == null )
				return false;
			this.node = this.node.PreviousSibling;
			return true;
		}

		/// <summary>
		/// 項目を指定した位置に挿入し、挿入した節へ移動します。
		/// </summary>
		public void Insert( T item, TreeItemRelationship relationship ) {
			TreeItemNode<T> previous;
			int depth;
			this.GetInsertPosition( relationship, out previous, out depth );
			this.node = this.tree.AddNode( previous, depth, item );
		}

		/// <summary>
		/// 現在の節を子孫ごと削除し、直前の節へ移動します。
		/// </summary>
		public void Remove( ) {
			this.RemoveCore( false );
		}

		/// <summary>
		/// 現在の節を子孫ごと削除し、直前の節へ移動します。
		/// </summary>
		/// <param name="completely">項目のリソースを完全に破棄する場合は<c>true</c>。記録しない時は常に完全に破棄されます。</param>
		/// <exception cref="InvalidOperationException">ルートを指しています。</exception>
		public void RemoveCore( bool completely ) {
			if( this.node.Depth == 0 )
				throw new InvalidOperationException( );
			this.node = this.tree.RemoveNodes( this.node, LastDescendant( this.node ), completely );
		}

		/// <summary>
		/// 現在の節とその子孫の項目のリソースを破棄します。
		/// </summary>
		public void DisposeResource( bool completely ) {
			for( var current = this.node; ; current = current.Next ) {
				if( current.Item != null )
					current.Item.DisposeResource( completely );
				if( current.Next.Depth <= this.node.Depth )
					break;
			}
		}

		/// <summary>
		/// 現在の節から見た位置に挿入するための、直前の節と深さを求めます。
		/// </summary>
		/// <exception cref="InvalidOperationException">ルートの兄弟を求めました。</exception>
		internal void GetInsertPosition( TreeItemRelationship relationship, out TreeItemNode<T> previous, out int depth ) {
			switch( relationship ) {
				case TreeItemRelationship.FirstChild:
					previous = this.node;
					depth = this.node.Depth + 1;
					return;
				case TreeItemRelationship.LastChild:
					previous = LastDescendant( this.node );
					depth = this.node.Depth + 1;
					return;
			}
			if( this.node.Depth == 0 )
				throw new InvalidOperationException( );
			previous = relationship == TreeItemRelationship.PreviousSibling ? this.node.Previous : LastDescendant( this.node );
			depth = this.node.Depth;
		}

		/// <summary>
		/// 節の最後の子孫を返します。子孫がなければ節自身を返します。
		/// </summary>
		private static TreeItemNode<T> LastDescendant( TreeItemNode<T> node ) {
			// The ring closes on the root, so the root's previous node is the last one of the tree.
			if( node.Depth == 0 )
				return node.Previous;
			var last = node;
			while( last.Next.Depth > node.Depth )
				last = last.Next;
			return last;
		}
	}
}
