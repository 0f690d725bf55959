using System;
using System.Collections.Generic;

namespace CyteNo.TrendX.Data.UndoManager
{
	/// <summary>
	/// Groups the changes recorded by its engines into edits, and undoes and redoes them. Edits
	/// nest: only the outermost one opens and stores a record, and nothing is recorded while any
	/// open edit is unrecording.
	/// </summary>
	public class UndoManager
	{
		private readonly List<UndoEngine> m_engines = new List<UndoEngine>();
		// Current tells that the outermost edit has an open record in every engine.
		private readonly FlagStack m_editing = new FlagStack();
		private int m_count;
		private int m_position;

		/// <summary>
		/// Lets the engine record for this manager; it starts with an empty history.
		/// </summary>
		public void AddEngine(UndoEngine engine)
		{
			m_engines.Add(engine);
			engine.Manager = this;
		}

		public bool IsRecording
		{
			get { return m_editing.IsActive && m_editing.Current; }
		}

		public bool CanUndo
		{
			get { return !m_editing.HasPending && m_position > 0; }
		}

		public bool CanRedo
		{
			get { return !m_editing.HasPending && m_position < m_count; }
		}

		public void BeginEdit(bool records, string label)
		{
			bool outermost = !m_editing.HasPending;
			m_editing.Push(records);
			if (!outermost)
				return;

			m_editing.Current = records;
			if (!records)
				return;
			foreach (UndoEngine engine in m_engines)
				engine.PrepareEditRecord();
		}

		public void BeginEdit(string label)
		{
			BeginEdit(true, label);
		}

		public void BeginUnrecordingEdit()
		{
			BeginEdit(false, null);
		}

		/// <summary>
		/// Closes an edit. Closing the outermost one stores its record and drops the edits that
		/// could have been redone.
		/// </summary>
		public void EndEdit()
		{
			if (!m_editing.HasPending)
				throw new InvalidOperationException();

			m_editing.Pop();
			if (m_editing.HasPending || !m_editing.Current)
				return;

			// Cleared first: an engine may open an unrecording edit of its own while it drops records.
			m_editing.Current = false;
			int redoCount = m_count - m_position;
			foreach (UndoEngine engine in m_engines)
			{
				if (redoCount > 0)
					engine.RemoveEditRecords(m_position, redoCount);
				engine.FixEditRecord();
			}
			m_position++;
			m_count = m_position;
		}

		/// <summary>
		/// Undoes what the open edit has recorded so far and drops its record; nothing more is
		/// recorded until the edit is closed by <see cref="EndEdit"/>.
		/// </summary>
		public void DiscardEdit()
		{
			if (!m_editing.Current)
				return;

			m_editing.Current = false;
			Replay(-1, false, -1);
			foreach (UndoEngine engine in m_engines)
				engine.RemoveEditRecords(-1, 1);
		}

		public void Undo()
		{
			if (!CanUndo)
				throw new InvalidOperationException();

			m_position--;
			Replay(m_position, false, -1);
		}

		public void Redo()
		{
			if (!CanRedo)
				throw new InvalidOperationException();

			Replay(m_position, true, 1);
			m_position++;
		}

		private void Replay(int index, bool redoes, int offset)
		{
			foreach (UndoEngine engine in m_engines)
				engine.OnMarking(offset);
			foreach (UndoEngine engine in m_engines)
				engine.Mark(index, redoes);
			foreach (UndoEngine engine in m_engines)
				engine.OnUndoing(offset);
			foreach (UndoEngine engine in m_engines)
				engine.Undo(index, redoes);
			foreach (UndoEngine engine in m_engines)
				engine.OnUndone(offset);
		}
	}
}
