namespace CyteNo.TrendX.Data.UndoManager
{
	/// <summary>
	/// Keeps the edit records of one kind of target for an <see cref="UndoManager"/>. The manager
	/// opens, fixes, drops and replays the records of all its engines together, so the record at
	/// one index of every engine belongs to the same edit.
	/// </summary>
	public abstract class UndoEngine
	{
		/// <summary>
		/// The manager whose edits this engine records; setting it drops the engine's history.
		/// </summary>
		public abstract UndoManager Manager { get; set; }

		/// <summary>
		/// True while the manager is inside an edit that records.
		/// </summary>
		public bool IsRecording
		{
			get { return Manager != null && Manager.IsRecording; }
		}

		/// <summary>Opens the record of a new edit.</summary>
		protected internal abstract void PrepareEditRecord();

		/// <summary>Stores the record opened by <see cref="PrepareEditRecord"/> after the others.</summary>
		protected internal abstract void FixEditRecord();

		/// <summary>Drops count stored records from index on; a negative index drops the open record.</summary>
		protected internal abstract void RemoveEditRecords(int index, int count);

		/// <summary>Undoes the record at index, or redoes it; a negative index names the open record.</summary>
		protected internal abstract void Undo(int index, bool redoes);

		/// <summary>Marks what the record at index touches, before any engine undoes.</summary>
		protected internal virtual void Mark(int index, bool redoes)
		{
		}

		/// <summary>Called before the records are marked.</summary>
		protected internal virtual void OnMarking(int offset)
		{
		}

		/// <summary>Called before the records are undone or redone.</summary>
		protected internal abstract void OnUndoing(int offset);

		/// <summary>Called after the records are undone or redone.</summary>
		protected internal abstract void OnUndone(int offset);
	}
}
