namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素を挿入する位置を、走査の現在の要素との関係で表します。
	/// </summary>
	public enum ElementRelationship
	{
		/// <summary>現在の要素の次の兄弟として挿入します。</summary>
		Next,
		/// <summary>現在の要素の前の兄弟として挿入します。</summary>
		Previous,
		/// <summary>現在の要素の最後の子として挿入します。</summary>
		Children,
		/// <summary>現在の要素の兄弟の末尾に挿入します。</summary>
		Sibling,
		/// <summary>ブロックの最上位の末尾に挿入します。</summary>
		Root,
		/// <summary>現在の要素の最後の子として、複製を挿入します。</summary>
		Copy,
		/// <summary>ほかの位置から持ち込んだ要素を、現在の要素の最後の子として挿入します。</summary>
		External,
	}
}
