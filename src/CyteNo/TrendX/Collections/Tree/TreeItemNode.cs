namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// <see cref="Tree{T}"/>の節を表します。
	/// </summary>
	/// <remarks>
	/// 節は深さ順に一本の循環リストにつながり、先頭の前には深さ 0 のダミーのルートがあります。
	/// 削除された節はアンドゥーのために残ることがあり、<see cref="IsRemoved"/>で区別されます。
	/// </remarks>
	public sealed class TreeItemNode<T> where T : class, ITreeItem {
		internal TreeItemNode( ) {
		}

		/// <summary>
		/// 自身だけで循環するルートを作成します。
		/// </summary>
		internal static TreeItemNode<T> CreateRoot( ) {
			var root = new TreeItemNode<T>( );
			root.Next = root;
			root.Previous = root;
			return root;
		}

		/// <summary>項目。削除された節では<c>null</c>です。</summary>
		public T Item { get; internal set; }

		/// <summary>深さ。ルートは 0、最上位の項目は 1 です。</summary>
		public int Depth { get; internal set; }

		public TreeItemNode<T> Next { get; internal set; }

		public TreeItemNode<T> Previous { get; internal set; }

		public TreeItemNode<T> Parent { get; internal set; }

		public TreeItemNode<T> NextSibling { get; internal set; }

		public TreeItemNode<T> PreviousSibling { get; internal set; }

		internal TreeItemStates States { get; set; }

		/// <summary>
		/// 削除されていて、アンドゥーのためにだけ残っているかどうかを取得します。
		/// </summary>
		public bool IsRemoved {
			get { return this.HasStates( TreeItemStates.Removed ); }
			internal set { this.SetStates( TreeItemStates.Removed, value ); }
		}

		internal bool IsUndoRecording {
			get { return this.HasStates( TreeItemStates.UndoRecording ); }
			set { this.SetStates( TreeItemStates.UndoRecording, value ); }
		}

		internal bool IsUndoing {
			get { return this.HasStates( TreeItemStates.Undoing ); }
			set { this.SetStates( TreeItemStates.Undoing, value ); }
		}

		internal bool IsUndoRemoving {
			get { return this.HasStates( TreeItemStates.UndoRemoving ); }
			set { this.SetStates( TreeItemStates.UndoRemoving, value ); }
		}

		/// <summary>
		/// 現在の編集記録の木にある、この節の最新の記録。記録は<see cref="NodeRecord{T}.Next"/>で古い方へつながります。
		/// </summary>
		internal TreeItemNode<Record> Record { get; set; }

		private bool HasStates( TreeItemStates states ) {
			return (this.States & states) == states;
		}

		/// <summary>
		/// 指定した状態を立てるか、下ろします。
		/// </summary>
		internal void SetStates( TreeItemStates states, bool value ) {
			if( value )
				this.States |= states;
			else
				this.States &= ~states;
		}
	}
}
