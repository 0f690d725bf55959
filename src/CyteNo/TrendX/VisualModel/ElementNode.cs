namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素のブロックの木の節です。要素と、その子の節を持ちます。
	/// </summary>
	public sealed class ElementNode
	{
		private readonly List<ElementNode> children = new List<ElementNode>();

		internal ElementNode(ElementBlock block, Element element)
		{
			this.Block = block;
			this.Element = element;
		}

		/// <summary>節の属するブロックを取得します。</summary>
		public ElementBlock Block { get; internal set; }

		/// <summary>節の要素を取得します。</summary>
		public Element Element { get; internal set; }

		/// <summary>親の節を取得します。最上位の節では null。</summary>
		public ElementNode Parent { get; internal set; }

		/// <summary>子の節を取得します。</summary>
		public IReadOnlyList<ElementNode> Children
		{
			get { return this.children; }
		}

		internal List<ElementNode> ChildList
		{
			get { return this.children; }
		}

		/// <summary>子の節を持つかどうかを取得します。</summary>
		public bool HasChildren
		{
			get { return this.children.Count != 0; }
		}
	}
}
