using System;
using System.Collections.Generic;
using System.Threading;

using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.Framework;


namespace CyteNo.TrendX.Collections.Extended
{
    // Summary:
    //     ユニークな ID を持つすべてのアイテムを、一意に列挙可能なコレクションを提供します。
    //
    // Type parameters:
    //   T:
    //     コレクション内のアイテムの型
    public abstract class ObservableCollection<T>
    {

        #region Constructors

        // Summary:
        //     protected を継承目的のみで初期化します。
        protected ObservableCollection() { }

        #endregion



        #region Public Members

        // Summary:
        //     コレクションが変更された時に発生します。
        public event EventHandler Changed
        {
            // Lock-free add: the combined delegate is stored only if the field still holds the
            // delegate read at the start of the pass; otherwise another thread changed it and the
            // loop retries, so no concurrent subscription is lost.
            add
            {
                EventHandler handler;
                EventHandler temp;
                do
                {
                    handler = _changedEvent;
                    temp = (EventHandler)System.Delegate.Combine(handler, value);
                } while (Interlocked.CompareExchange(ref _changedEvent, temp, handler) != handler);
            }
            // Same compare-and-swap retry as add; removing a handler that is not subscribed leaves
            // the list unchanged.
            remove
            {
                EventHandler handler;
                EventHandler temp;
                do
                {
                    handler = _changedEvent;
                    temp = (EventHandler)System.Delegate.Remove(handler, value);
                } while (Interlocked.CompareExchange(ref _changedEvent, temp, handler) != handler);
            }
        }

        // Summary:
        //     更新モード中であるかどうかを示す値を取得します。
        public bool IsUpdating
        {
            get { return _process.IsUpdating; }
        }

        // Summary:
        //     更新モードを開始します。
        public void BeginUpdate()
        {
            // The flag is cleared when the outermost batch begins, so changes made before it do
            // not cause a notice at EndUpdate.
            if (IsUpdating == false)
            {
                _isUpdated = false;
            }
            _process.Begin();
        }

        // Summary:
        //     更新モードを終了します。
        //
        // Parameters:
        //   updates:
        //     true の場合、更新モード中に変更があれば Changed イベントを発生させます。
        public void EndUpdate(bool updates)
        {
            // The update mode is left before raising, so that RaiseChanged sees IsUpdating false
            // and actually fires; how nested Begin calls count depends on UpdateProcess.
            _process.End();

            // Passing false ends the batch silently; the pending flag stays set until the next
            // outermost BeginUpdate clears it.
            if (updates && _isUpdated)
            {
                RaiseChanged();
            }
        }

        // Summary:
        //     更新モードを終了し、更新モード中に変更があれば Changed イベントを発生させます。
        public void EndUpdate()
        {
            EndUpdate(updates: true);
        }

        #endregion


        #region Protected Members

        // Summary:
        //     アイテムが追加されようとしている時に呼び出されます。
        //
        // Parameters:
        //   id:
        //     追加されるアイテムの ID。
        //
        //   item:
        //     追加されるアイテム。
        protected abstract void OnInserting(object id, T item);


        // Summary:
        //     アイテムが追加された後に呼び出されます。
        //
        // Parameters:
        //   id:
        //     追加されたアイテムの ID。
        //
        //   item:
        //     追加されたアイテム。
        protected abstract void OnInserted(object id, T item);


        // Summary:
        //     アイテムが削除されようとしている時に呼び出されます。
        //
        // Parameters:
        //   id:
        //     削除されるアイテムの ID。
        //
        //   item:
        //     削除されるアイテム。
        protected abstract void OnRemoving(object id, T item);


        // Summary:
        //     アイテムが削除された後に呼び出されます。
        //
        // Parameters:
        //   id:
        //     削除されたアイテムの ID。
        //
        //   item:
        //     削除されたアイテム。
        protected abstract void OnRemoved(object id, T item);


        // Summary:
        //     OnInserting メソッドを呼び出します。
        //
        // Parameters:
        //   id:
        //     追加されるアイテムの ID。
        //
        //   item:
        //     追加されるアイテム。
        protected void ProcessInserting(object id, T item)
        {
            OnInserting(id, item);
        }

        // Summary:
        //     OnInserted メソッドを呼び出し、追加を記録して Changed イベントを発生させます。
        //
        // Parameters:
        //   id:
        //     追加されたアイテムの ID。
        //
        //   item:
        //     追加されたアイテム。
        protected void ProcessInserted(object id, T item)
        {
            // Order matters: the derived hook runs first, then the insert is recorded, then
            // listeners are told.
            OnInserted(id, item);
            RecordInsertingItem(this, id);
            RaiseChanged();
        }

        // Summary:
        //     削除を記録し、OnRemoving メソッドを呼び出します。
        //
        // Parameters:
        //   id:
        //     削除されるアイテムの ID。
        //
        //   item:
        //     削除されるアイテム。
        protected void ProcessRemoving(object id, T item)
        {
            // The removal is recorded before the derived hook runs, while the item is still in the
            // collection.
            RecordRemovingItem(this, id);
            OnRemoving(id, item);
        }


        // Summary:
        //     OnRemoved メソッドを呼び出し、Changed イベントを発生させます。
        //
        // Parameters:
        //   id:
        //     削除されたアイテムの ID。
        //
        //   item:
        //     削除されたアイテム。
        protected void ProcessRemoved(object id, T item)
        {
            OnRemoved(id, item);
            RaiseChanged();
        }

        // Summary:
        //     RecordItem メソッドを呼び出してアイテムを記録します。
        //
        // Parameters:
        //   item:
        //     記録するアイテム。
        //
        //   id:
        //     記録するアイテムの ID。
        internal void Record(T item, object id)
        {
            RecordItem(item, id);
        }

        // Summary:
        //     変更があったことを記録し、更新モード中でなければ Changed イベントを発生させます。
        internal void NotifyChanged()
        {
            // The flag is set even outside update mode, so one batch notice covers every change
            // made while updating.
            _isUpdated = true;

            if (IsUpdating == false)
            {
                OnChanged(this, EventArgs.Empty);
            }
        }


        // Summary:
        //     Changed イベントを発生させます。更新モード中は発生を保留します。
        protected void RaiseChanged()
        {
            NotifyChanged();
        }


        // Summary:
        //     アイテムを記録します。派生クラスでオーバーライドします。
        //
        // Parameters:
        //   item:
        //     記録するアイテム。
        //
        //   id:
        //     記録するアイテムの ID。
        protected virtual void RecordItem(object item, object id)
        {

        }

        // Summary:
        //     アイテムの追加を記録します。派生クラスでオーバーライドします。
        //
        // Parameters:
        //   item:
        //     追加を記録する対象。
        //
        //   id:
        //     追加されたアイテムの ID。
        protected virtual void RecordInsertingItem(object item, object id)
        {

        }


        // Summary:
        //     アイテムの削除を記録します。派生クラスでオーバーライドします。
        //
        // Parameters:
        //   item:
        //     削除を記録する対象。
        //
        //   id:
        //     削除されるアイテムの ID。
        protected virtual void RecordRemovingItem(object item, object id)
        {

        }

        // Summary:
        //     Changed イベントを発生させます。
        //
        // Parameters:
        //   sender:
        //     イベントの送信元。
        //
        //   e:
        //     イベント データ。
        protected virtual void OnChanged(object sender, EventArgs e)
        {
            // The field is read twice here, so a handler removed on another thread between the
            // check and the call can leave it null.
            if (_changedEvent != null)
            {
                // The sender argument is ignored; listeners always receive this collection and
                // empty event data.
                _changedEvent(this, EventArgs.Empty);
            }
        }

        #endregion


        #region Non-Public Members

        // Field

        private readonly UpdateProcess _process = new UpdateProcess();
        private bool _isUpdated;

        private EventHandler _changedEvent;

        #endregion
    }
}
