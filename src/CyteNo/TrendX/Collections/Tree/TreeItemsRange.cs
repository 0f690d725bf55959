namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 列挙する項目の範囲を表します。
	/// </summary>
	public enum TreeItemsRange {
		/// <summary>子の項目</summary>
		Children,
		/// <summary>子孫の項目</summary>
		Descendants,
		/// <summary>現在の項目と子の項目</summary>
		CurrentAndChildren,
		/// <summary>現在の項目と子孫の項目</summary>
		CurrentAndDescendants,
	}
}
