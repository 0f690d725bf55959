using System;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 節の状態を表します。
	/// </summary>
	[Flags]
	internal enum TreeItemStates {
		None = 0,
		/// <summary>削除されていて、アンドゥーのためにだけ残っています。</summary>
		Removed = 0x01,
		/// <summary>現在の編集で記録を持っています。</summary>
		UndoRecording = 0x02,
		/// <summary>取り消しまたはやり直しの対象です。</summary>
		Undoing = 0x04,
		/// <summary>記録がなくなったため、物理的に削除されます。</summary>
		UndoRemoving = 0x08,
		/// <summary>項目数の計算結果が無効になっています。</summary>
		InvalidItemCountCache = 0x10,
	}
}
