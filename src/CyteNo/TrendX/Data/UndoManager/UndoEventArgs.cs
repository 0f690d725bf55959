using System;

namespace CyteNo.TrendX.Data.UndoManager
{
	/// <summary>
	/// Tells the handlers of an undo engine's Undoing and Undone events how far the history moves.
	/// </summary>
	public class UndoEventArgs : EventArgs
	{
		private readonly int m_offset;

		public UndoEventArgs(int offset)
		{
			m_offset = offset;
		}

		/// <summary>
		/// The number of edits the history moves: negative for an undo, positive for a redo.
		/// </summary>
		public int Offset
		{
			get { return m_offset; }
		}
	}
}
