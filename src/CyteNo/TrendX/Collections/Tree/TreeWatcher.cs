/*
 * Sets a flag when the tree changes and reports it once through the Changed event, which is raised
 * later on the current thread's dispatcher.
 */
namespace CyteNo.TrendX.Collections.Tree {
	using System;
	using System.Threading;
	using System.Windows.Threading;

	/// <summary>
	/// 木構造の変化を監視します。
	/// </summary>
	/// <remarks>
	/// 変化があった場合は、このクラスを破棄し、再度このクラスを生成し直すことで、再度変化の監視を始めます。
	/// </remarks>
	public sealed class TreeWatcher {

		private bool isChanged;
		private EventHandler changed;
		private DispatcherOperation changeEventOperation;

		/// <summary>
		/// 木構造に変化があった時に発生します。
		/// </summary>
		public event EventHandler Changed {
			// Lock-free subscription that retries when another thread changed the field between
			// the read and the swap.
			add {
				EventHandler initial, modified;
				do {
					initial = this.changed;
					modified = (EventHandler)Delegate.Combine( initial, value );
				} while( Interlocked.CompareExchange( ref this.changed, modified, initial ) != initial );
			}
			remove {
				EventHandler initial, modified;
				do {
					initial = this.changed;
					modified = (EventHandler)Delegate.Remove( initial, value );
				} while( Interlocked.CompareExchange( ref this.changed, modified, initial ) != initial );
			}
		}

		/// <summary>
		/// 木構造が変化したかを取得または設定します。
		/// </summary>
		public bool IsChanged {
			get { return this.isChanged; }
			set {
				if( this.isChanged == value )
					return;

				this.isChanged = value;
				// Only the change from false to true raises the event; setting true again while
				// the flag is already true does nothing.
				if( !this.IsChanged )
					return;

				// At most one raise is pending at a time, and nothing is queued while no handler
				// is attached.
				if( this.changeEventOperation != null )
					return;
				if( this.changed == null )
					return;
				this.changeEventOperation = Dispatcher.CurrentDispatcher.BeginInvoke(
					( Action )delegate() {
						// Cleared before the handlers run, so that the flag being reset and set
						// again during them can queue a new raise.
						this.changeEventOperation = null;
						if( this.changed != null )
							this.changed( this, EventArgs.Empty );
					},
					DispatcherPriority.DataBind/*pandering to dataBinding*/
				);
			}
		}
	}
}
