namespace CyteNo.TrendX.VisualModel.Elements.Common
{
	/// <summary>
	/// 記号をその要素とともに一つの文書として保存し、読み込みます (記号のコレクションの項目)。
	/// </summary>
	public sealed class SymbolSerializer : ReferenceItemSerializer<SymbolItem>
	{
		/// <summary>記号の要素の根にある走査を指定して、保存するように初期化します。</summary>
		public SymbolSerializer(ElementIterator elementsRoot)
			: base(elementsRoot)
		{
		}

		/// <summary>読み込んだ要素を置くブロックを指定して、読み込むように初期化します。</summary>
		public SymbolSerializer(ElementBlock block)
			: base(block)
		{
		}

		public override string RootName
		{
			get { return "symbol"; }
		}

		/// <summary>保存する、または読み込んだ記号を取得または設定します。</summary>
		public SymbolItem SymbolItem
		{
			get { return this.Item; }
			set { this.Item = value; }
		}
	}
}
