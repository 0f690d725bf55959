namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 要素の選択の監視です。
	/// </summary>
	public partial class Model
	{
		private readonly List<WeakReference> selectionWatchers = new List<WeakReference>();

		/// <summary>
		/// 選択の監視者を加えます。要素の選択が変わるたびに、監視者の <see cref="SelectionWatcher.IsChanged"/>
		/// が true になります。監視者は弱い参照で持たれます。
		/// </summary>
		public void AddSelectionWatcher(SelectionWatcher watcher)
		{
			if (watcher == null)
				throw new ArgumentNullException("watcher");
			this.selectionWatchers.RemoveAll(reference => !reference.IsAlive);
			this.selectionWatchers.Add(new WeakReference(watcher));
		}

		/// <summary>選択の監視者を取り除きます。</summary>
		public void RemoveSelectionWatcher(SelectionWatcher watcher)
		{
			this.selectionWatchers.RemoveAll(reference => !reference.IsAlive || reference.Target == watcher);
		}

		/// <summary>要素の選択が変わったことを選択の監視者に伝えます。</summary>
		internal void NotifySelectionChanged()
		{
			foreach (WeakReference reference in this.selectionWatchers) {
				var watcher = reference.Target as SelectionWatcher;
				if (watcher != null)
					watcher.IsChanged = true;
			}
		}
	}
}
