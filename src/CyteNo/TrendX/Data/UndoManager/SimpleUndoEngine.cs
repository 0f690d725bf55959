/*
 * Collects the undo actions of one edit and replays them. Each record method goes through
 * AddRecord, which appends an UndoAction to the open EditRecord created by PrepareEditRecord.
 * FixEditRecord moves that record into the committed list. Undo replays a committed record by
 * index, or the open record when the index is negative. PrepareEditRecord must run before any
 * recording call, and a Manager must be set before FixEditRecord or an indexed Undo, because
 * setting Manager is what creates the committed list.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CyteNo.TrendX.Data.UndoManager
{
	public class SimpleUndoEngine : UndoEngine
	{
		private UndoManager m_manager;
		private List<EditRecord> m_records;
		private EditRecord m_editRecord;

		private EventHandler<UndoEventArgs> m_undoing;
		public event EventHandler<UndoEventArgs> Undoing
		{
			add
			{
				// Subscribes without a lock: the combined delegate is stored only if the field
				// still holds the value it was built from; otherwise the loop retries with the
				// value another thread stored.
				EventHandler<UndoEventArgs> a = m_undoing;
				while (true)
				{
					EventHandler<UndoEventArgs> current = a;
					EventHandler<UndoEventArgs> b = (EventHandler<UndoEventArgs>)Delegate.Combine(current, value);
					a = Interlocked.CompareExchange(ref m_undoing, b, current);
					if (object.ReferenceEquals(a, current))
						break;
				}
			}
			remove
			{
				// Same retry loop as add, removing the handler instead of combining it.
				EventHandler<UndoEventArgs> a = m_undoing;
				while (true)
				{
					EventHandler<UndoEventArgs> current = a;
					EventHandler<UndoEventArgs> b = (EventHandler<UndoEventArgs>)Delegate.Remove(current, value);
					a = Interlocked.CompareExchange(ref m_undoing, b, current);
					if (object.ReferenceEquals(a, current))
						break;
				}
			}
		}

		private EventHandler<UndoEventArgs> m_undone;
		public event EventHandler<UndoEventArgs> Undone
		{
			add
			{
				EventHandler<UndoEventArgs> a = m_undone;
				while (true)
				{
					EventHandler<UndoEventArgs> current = a;
					EventHandler<UndoEventArgs> b = (EventHandler<UndoEventArgs>)Delegate.Combine(current, value);
					a = Interlocked.CompareExchange(ref m_undone, b, current);
					if (object.ReferenceEquals(a, current))
						break;
				}
			}
			remove
			{
				EventHandler<UndoEventArgs> a = m_undone;
				while (true)
				{
					EventHandler<UndoEventArgs> current = a;
					EventHandler<UndoEventArgs> b = (EventHandler<UndoEventArgs>)Delegate.Remove(current, value);
					a = Interlocked.CompareExchange(ref m_undone, b, current);
					if (object.ReferenceEquals(a, current))
						break;
				}
			}
		}

		/// <summary>
		/// An entry covers the item plus its ancestor id path, so the lookup and removal below
		/// match entries built from the same root and path on earlier calls.
		/// </summary>
		private void AddRecord(UndoItemState state, object item, object child, object id)
		{
			if (!IsRecording)
				return;

			UndoEntry entry = new UndoEntry(this, item, child);
			// Within the current edit, a value already recorded for this entry and id is kept,
			// so the first captured state wins; an insertion or removal is always recorded.
			if (state == UndoItemState.Initial && m_editRecord.FindNode(entry, id) != null)
				return;

			// A null id drops every earlier action for this entry back to the nearest boundary, so
			// the new action takes their place.
			if (id == null)
				m_editRecord.RemoveNode(entry);

			UndoAction action = new UndoAction(state, entry, id);
			m_editRecord.Nodes.Add(action);
		}

		public void RecordItem(ISimpleUndoItemBase item, object id)
		{
			AddRecord(UndoItemState.Initial, item, null, id);
		}

		public void RecordInsertingItem(ISimpleUndoContainerItem containerItem, object id)
		{
			AddRecord(UndoItemState.Backed, containerItem, null, id);
		}

		public void RecordRemovingItem(ISimpleUndoContainerItem containerItem, object id)
		{
			AddRecord(UndoItemState.Restored, containerItem, null, id);
		}

		public void RecordItem(ISimpleUndoItemNode node, object item, object id)
		{
			AddRecord(UndoItemState.Initial, node, item, id);
		}

		public override UndoManager Manager
		{
			get { return m_manager; }
			// Replacing the manager discards all committed records; with a null manager the list
			// stays null.
			set
			{
				m_manager = value;
				m_records = null;
				if (Manager != null)
					m_records = new List<EditRecord>();
			}
		}

		protected internal override void PrepareEditRecord()
		{
			m_editRecord = new EditRecord();
		}

		protected internal override void FixEditRecord()
		{
			m_records.Add(m_editRecord);
			m_editRecord = null;
		}

		protected internal override void RemoveEditRecords(int index, int count)
		{
			// A negative index stands for the open, uncommitted edit, which is discarded instead
			// of a committed range.
			if (index < 0)
			{
				m_editRecord = null;
				return;
			}

			m_records.RemoveRange(index, count);
		}

		protected internal override void Undo(int index, bool redoes)
		{
			EditRecord record;
			if (index >= 0)
				record = m_records[index];
			else
				record = m_editRecord;

			// Undo runs actions newest first and redo runs them oldest first: for nodes A, B, C,
			// undo performs C, B, A and redo performs A, B, C.
			for (int i = 0; i < record.Nodes.Count; i++)
			{
				int position = redoes ? i : record.Nodes.Count - 1 - i;
				UndoAction action = record.Nodes[position];
				action.Perform(redoes);
			}
		}

		protected internal override void OnUndoing(int offset)
		{
			// Copying the field first keeps the null check and the call on the same delegate, even
			// if a handler is removed concurrently.
			EventHandler<UndoEventArgs> undoing = m_undoing;
			if (undoing != null)
				undoing(this, new UndoEventArgs(offset));
		}

		protected internal override void OnUndone(int offset)
		{
			EventHandler<UndoEventArgs> undone = m_undone;
			if (undone != null)
				undone(this, new UndoEventArgs(offset));
		}
	}
}
