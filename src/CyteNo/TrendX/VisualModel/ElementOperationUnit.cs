namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 走査が操作を適用する単位を表します。
	/// </summary>
	public enum ElementOperationUnit
	{
		/// <summary>訪れた要素だけに適用します。</summary>
		Element,
		/// <summary>訪れた要素と、その子孫のすべてに適用します。</summary>
		Block,
	}
}
