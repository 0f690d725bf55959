/*
 * Records edits to a tree of T items as a second tree of records and replays them for undo and
 * redo. Each undo step is a ScopeRecord child of the record tree's root, opened by
 * PrepareEditRecord. That scope's children are NodeRecords for the nodes edited in the step. Each
 * edited node keeps its own chain of records, newest first, through node.Record and
 * NodeRecord.Next.
 */
namespace CyteNo.TrendX.Collections.Tree {
	using System;
	using System.Threading;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 木構造の編集操作を管理します。
	/// </summary>
	/// <remarks>
	/// 編集操作を記録したり、操作を取り消したりするのに用います。
	/// </remarks>
	public sealed class TreeUndoEngine<T> : UndoEngine where T : class, ITreeItem {

		private readonly Tree<T> target;
		/// <summary>
		/// Null while no manager is set; otherwise the root's children are the scopes, oldest
		/// first, because each new scope is added as the last child.
		/// </summary>
		private Tree<Record> editRecords;
		private TreeItemIterator<Record> editRecordIterator;
		private UndoManager manager;

		EventHandler<UndoEventArgs> undoing;
		EventHandler<UndoEventArgs> undone;

		internal TreeUndoEngine( Tree<T> target ) {
			this.target = target;
		}

		private TreeItemIterator<Record> GetEditRecordIterator( ) {
			if( this.editRecordIterator == null ) {
				this.editRecordIterator = new TreeItemIterator<Record>( this.editRecords );
			}
			this.editRecordIterator.SeekRoot( );
			return this.editRecordIterator;
		}

		internal void RecordEdit( TreeUndoEvent ev, TreeItemNode<T> node ) {
			if( this.Manager == null )
				return;

			if( !this.Manager.IsRecording )
				return;

			NodeRecord<T> current = null;
			// Inserted always gets a fresh record; other events record a node only once per scope,
			// because PrepareEditRecord clears IsUndoRecording, so later edits to that node in the
			// same scope add nothing.
			if( ev == TreeUndoEvent.Inserted || !node.IsUndoRecording ) {
				// 以前のレコードを退避し、新しいレコードを末尾につなげる。
				node.IsUndoRecording = true;

				var editingIterator = this.GetEditRecordIterator( );
				editingIterator.SeekLastChild( );

				current = new NodeRecord<T>( node );
				editingIterator.Insert( current, TreeItemRelationship.LastChild );

				// Pushes the new record onto the head of the node's chain, with the older head
				// becoming its Next.
				current.Next = node.Record;
				node.Record = editingIterator.Node;
			}

			switch( ev ) {
				case TreeUndoEvent.Inserted:
					if( current != null )
						current.IsRemoved = true;
					return;
				case TreeUndoEvent.Removed:
					if( current != null )
						current.Item = node.Item;
					// The node stays in the tree, marked removed and emptied, so Undo can bring
					// back the item the record holds.
					node.IsRemoved = true;
					node.Item = default( T );
					return;
				case TreeUndoEvent.Replaced:
					if( current != null )
						current.Item = (T)node.Item.Clone( );
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Drops every record in the node's chain from the record tree, reading Next before each
		/// Remove because that record node then leaves the tree.
		/// </summary>
		internal void BackupIfChanged( TreeItemNode<T> node ) {
			if( this.Manager == null || this.Manager.IsRecording == false )
				return;

			var iterator = this.GetEditRecordIterator( );
			var surfaceNode = node.Record;
			while( surfaceNode != null ) {
				iterator.Seek( surfaceNode );
				surfaceNode = ((NodeRecord<T>)surfaceNode.Item).Next;
				iterator.Remove( );
			}
		}

		/// <summary>
		/// 指定した位置の記録範囲を指すようにイテレータの位置を変更します。
		/// 位置が負の場合は最後の子を指します。
		/// </summary>
		private void SeekScope( TreeItemIterator<Record> iterator, int length ) {
			if( length < 0 ) {
				iterator.SeekLastChild( );
				return;
			}

			// Scopes count from the oldest: length 2 means the first child and then two sibling
			// moves, reaching the third scope.
			iterator.SeekRoot( );
			iterator.SeekChild( );
			int i = 0;
			while( i < length ) {
				iterator.SeekNextSibling( );
				i++;
			}
		}

		/// <summary>
		/// アンドゥーの対象を管理するマネージャを取得または設定します。
		/// </summary>
		public override UndoManager Manager {
			get { return this.manager; }
			set {
				this.manager = value;
				// Replacing the manager discards all records; a record tree exists only while a
				// manager is set.
				this.editRecords = null;
				this.editRecordIterator = null;
				if( this.Manager != null )
					this.editRecords = new Tree<Record>( false );
			}
		}

		/// <summary>
		///  変更を記録するために、準備を行います。
		/// </summary>
		protected internal override void PrepareEditRecord( ) {
			var editingIterator = this.GetEditRecordIterator( );
			editingIterator.Insert( new ScopeRecord( ), TreeItemRelationship.LastChild );
			var iterator = new TreeItemIterator<T>( this.target );
			while( iterator.SeekNext( ) ) {
				iterator.Node.IsUndoRecording = false;
			}
		}

		protected internal override void FixEditRecord( ) {
		}

		protected internal override void RemoveEditRecords( int index, int count ) {
			var scanningIterator = GetEditRecordIterator( );
			var editingIterator = scanningIterator.Clone( );
			// Starts at the last scope of the range, so index 1 and count 2 seek scope 2, and the
			// scopes are then removed backwards.
			this.SeekScope( scanningIterator, index + count - 1 );

			this.target.BeginUnrecordingEdit( );
			try {
				int nb = 0;
				while( nb < count ) {
					scanningIterator.SetScope( );
					while( scanningIterator.SeekPrevious( ) ) {
						var record = (NodeRecord<T>)scanningIterator.Item;
						var node = record.Node;
						// Unlinks this record from the node's chain, either as its head or by
						// finding the record whose Next points to it.
						if( node.Record == scanningIterator.Node ) {
							node.Record = ((NodeRecord<T>)node.Record.Item).Next;
						}
						else {
							var previous = node.Record;
							while( previous != null ) {
								var previousRecord = (NodeRecord<T>)previous.Item;
								if( previousRecord.Next == scanningIterator.Node ) {
									previousRecord.Next = ((NodeRecord<T>)previousRecord.Next.Item).Next;
									break;
								}
								previous = previousRecord.Next;
							}
						}

						scanningIterator.Remove( );
						scanningIterator.SeekNext( );

						// A removed node with no records left can no longer be restored, so it is
						// flagged for physical removal after the loop.
						if( node.Record == null && node.IsRemoved )
							node.IsUndoRemoving = true;
					}

					scanningIterator.ResetScope( );
					// Steps the clone to the previous scope before the current scope is removed,
					// then moves the scanner there for the next pass.
					editingIterator.Seek( scanningIterator );
					editingIterator.SeekPreviousSibling( );
					scanningIterator.Remove( );
					scanningIterator.Seek( editingIterator );

					nb++;
				}

				var iterator = new TreeItemIterator<T>( this.target );
				while( iterator.SeekNext( ) ) {
					if( iterator.Node.IsUndoRemoving )
						iterator.RemoveCore( true );
				}
			}
			finally {
				this.target.EndEdit( );
			}
		}

		protected internal override void Mark( int index, bool redoes ) {
			var iterator = GetEditRecordIterator( );
			this.SeekScope( iterator, index );
			iterator.SetScope( );
			while( iterator.SeekNext( ) ) {
				var item = ((NodeRecord<T>)iterator.Item).Node;
				item.IsUndoing = true;
			}
		}

		protected internal override void OnMarking( int offset ) {
			this.target.SetAllAvailable( TreeItemStates.InvalidItemCountCache );
		}

		protected internal override void Undo( int index, bool redoes ) {
			this.target.PrepareUndo( );

			var iterator = GetEditRecordIterator( );
			SeekScope( iterator, index );
			iterator.SetScope( );

			while( iterator.SeekNext( ) ) {
				var record = (NodeRecord<T>)iterator.Item;
				var node = record.Node;
				node.IsUndoing = true;

				if( node.Item != null ) {
					var nodeIterator = new TreeItemIterator<T>( this.target, node );
					nodeIterator.DisposeResource( false );
				}

				// Swaps removed state and item between node and record, so running the same scope
				// again reverses it. Example: an Inserted record holds IsRemoved true, so the node
				// becomes removed, the record false, and ItemsCount drops by one; running the
				// scope again swaps them back and adds one.
				bool wasRemoved = node.IsRemoved;
				bool redoIsRemoved = record.IsRemoved;
				if( wasRemoved != redoIsRemoved ) {
					node.IsRemoved = redoIsRemoved;
					record.IsRemoved = wasRemoved;

					var oldCount = target.ItemsCount;
					target.ItemsCount = oldCount + (redoIsRemoved ? -1 : 1);
				}

				var item = node.Item;
				node.Item = record.Item;
				record.Item = item;
			}
		}
		#region Event
		public event EventHandler<UndoEventArgs> Undoing {
			add {
				EventHandler<UndoEventArgs> initial, modified;
				// Retries until no other thread changed the field between reading and swapping it,
				// so concurrent subscriptions are not lost.
				do {
					initial = this.undoing;
					modified = (EventHandler<UndoEventArgs>)Delegate.Combine( initial, value );
				} while( Interlocked.CompareExchange( ref this.undoing, modified, initial ) != initial );
			}
			remove {
				EventHandler<UndoEventArgs> initial, modified;
				do {
					initial = this.undoing;
					modified = (EventHandler<UndoEventArgs>)Delegate.Remove( initial, value );
				} while( Interlocked.CompareExchange( ref this.undoing, modified, initial ) != initial );
			}
		}

		public event EventHandler<UndoEventArgs> Undone {
			add {
				EventHandler<UndoEventArgs> initial, modified;
				do {
					initial = this.undone;
					modified = (EventHandler<UndoEventArgs>)Delegate.Combine( initial, value );
				} while( Interlocked.CompareExchange( ref this.undone, modified, initial ) != initial );
			}
			remove {
				EventHandler<UndoEventArgs> initial, modified;
				do {
					initial = this.undone;
					modified = (EventHandler<UndoEventArgs>)Delegate.Remove( initial, value );
				} while( Interlocked.CompareExchange( ref this.undone, modified, initial ) != initial );
			}
		}

		protected internal override void OnUndoing( int offset ) {
			if( this.undoing != null )
				this.undoing( this, new UndoEventArgs( offset ) );
			this.target.SetAllAvailable( TreeItemStates.InvalidItemCountCache );
		}

		protected internal override void OnUndone( int offset ) {
			if( this.undone != null )
				this.undone( this, new UndoEventArgs( offset ) );
		}
		#endregion
	}
}
