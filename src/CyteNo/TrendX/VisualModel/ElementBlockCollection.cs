namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの要素のブロック (本体、部品、記号) です。
	/// </summary>
	public sealed class ElementBlockCollection
	{
		internal ElementBlockCollection(Model model)
		{
			this.Main = new ElementBlock(model);
			this.Part = new ElementBlock(model);
			this.Symbol = new ElementBlock(model);
		}

		/// <summary>図面の本体の要素のブロックを取得します。</summary>
		public ElementBlock Main { get; private set; }

		/// <summary>部品の要素のブロックを取得します。</summary>
		public ElementBlock Part { get; private set; }

		/// <summary>記号の要素のブロックを取得します。</summary>
		public ElementBlock Symbol { get; private set; }
	}
}
