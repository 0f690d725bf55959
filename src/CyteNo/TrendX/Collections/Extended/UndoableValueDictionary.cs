
/*
 * Adds undo support to an observable dictionary by passing its insert, remove and change
 * notifications to an attached SimpleUndoEngine, with this dictionary as the container and the key
 * as the id. Without an engine, every record call returns without doing anything. The engine saves
 * and restores entries through BackupItem and RestoreItem, which pass values through a shared list
 * or array.
 */
namespace CyteNo.TrendX.Collections.Extended {
    using System;
    using System.Collections.Generic;
    using CyteNo.TrendX.Data.UndoManager;

    public class UndoableValueDictionary<TKey, TValue> : ObservableValueDictionary<TKey, TValue>,
                                                         ISimpleUndoItemNode, ISimpleUndoContainerItem {
        SimpleUndoEngine mUndoEngine;
        ISimpleUndoItemNode mUndoItemParent;

        public SimpleUndoEngine UndoEngine {
            get { return mUndoEngine; }
        }

        public void SetupUndo(SimpleUndoEngine undoEngine, ISimpleUndoItemNode undoItemParent) {
            // An engine can be attached once. Passing null clears the engine and the parent, so a
            // new engine can then be attached.
            if(mUndoEngine != null && undoEngine != null)
                throw new InvalidOperationException();

            mUndoEngine = undoEngine;
            mUndoItemParent = undoItemParent;
        }

        protected sealed override void RecordItem(object item, object id) {
            if(UndoEngine == null) return;
            // The item argument is dropped; only the container and the key are passed on.
            UndoEngine.RecordItem(this, null, id);
        }
        protected sealed override void RecordInsertingItem(object item, object id) {
            if(UndoEngine == null) return;
            UndoEngine.RecordInsertingItem(this, id);
        }
        protected sealed override void RecordRemovingItem(object item, object id) {
            if(UndoEngine == null) return;
            UndoEngine.RecordRemovingItem(this, id);
        }

        ISimpleUndoItemNode ISimpleUndoItemNode.Parent {
            get { return mUndoItemParent; }
        }

        object ISimpleUndoItemNode.GetNodeId(object item) {
            // Entries here are found by key alone, so both node lookups throw on every call.
            throw new InvalidOperationException();
        }
        object ISimpleUndoItemNode.GetItem(object nodeId) {
            throw new InvalidOperationException();
        }

        bool ISimpleUndoContainerItem.BackupItem(object id, List<object> data, bool removes) {
            // False tells the caller that the id is not a key of this dictionary.
            if(!(id is TKey)) {
                return false;
            }
            var tKey = (TKey)id;
            var value = this[tKey];
            data.Add(value);
            // With removes set, the entry is deleted once its value is saved, so the backup also
            // removes it.
            if(removes) {
                Remove(tKey);
            }
            return true;
        }

        bool ISimpleUndoContainerItem.RestoreItem(object id, object[] data, ref int index) {
            if(!(id is TKey)) {
                return false;
            }
            var tKey = (TKey)id;
            // Reads one slot and moves index on by one, so values come back in the order
            // BackupItem added them.
            var value = (TValue)data[index++];
            Add(tKey, value);
            return true;
        }
    }
}
