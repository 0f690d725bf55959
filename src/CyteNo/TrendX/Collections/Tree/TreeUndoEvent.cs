namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 記録される節の編集を表します。
	/// </summary>
	internal enum TreeUndoEvent {
		Inserted,
		Removed,
		Replaced,
	}
}
