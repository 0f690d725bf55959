namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 一回の編集の前の、節の項目と削除状態を保持します。取り消すと節と入れ替わります。
	/// </summary>
	internal sealed class NodeRecord<T> : Record where T : class, ITreeItem {
		private readonly TreeItemNode<T> node;

		public NodeRecord( TreeItemNode<T> node ) {
			this.node = node;
		}

		/// <summary>記録された節</summary>
		public TreeItemNode<T> Node {
			get { return this.node; }
		}

		/// <summary>同じ節の、一つ前の記録</summary>
		public TreeItemNode<Record> Next { get; set; }

		public T Item { get; set; }

		public bool IsRemoved { get; set; }
	}
}
