namespace CyteNo.TrendX.VisualModel.Elements.Common
{
	/// <summary>
	/// 部品をその要素とともに一つの文書として保存し、読み込みます (部品のコレクションの項目)。
	/// </summary>
	public sealed class PartSerializer : ReferenceItemSerializer<PartItem>
	{
		/// <summary>部品の要素の根にある走査を指定して、保存するように初期化します。</summary>
		public PartSerializer(ElementIterator elementsRoot)
			: base(elementsRoot)
		{
		}

		/// <summary>読み込んだ要素を置くブロックを指定して、読み込むように初期化します。</summary>
		public PartSerializer(ElementBlock block)
			: base(block)
		{
		}

		public override string RootName
		{
			get { return "part"; }
		}

		/// <summary>保存する、または読み込んだ部品を取得または設定します。</summary>
		public PartItem PartItem
		{
			get { return this.Item; }
			set { this.Item = value; }
		}
	}
}
