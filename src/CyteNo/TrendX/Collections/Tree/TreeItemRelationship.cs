namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 現在の項目から見た、挿入先の位置を表します。
	/// </summary>
	public enum TreeItemRelationship {
		/// <summary>最初の子</summary>
		FirstChild,
		/// <summary>最後の子</summary>
		LastChild,
		/// <summary>前の兄弟</summary>
		PreviousSibling,
		/// <summary>次の兄弟</summary>
		NextSibling,
	}
}
