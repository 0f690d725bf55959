namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの記号を番号で持つマップを表します。記号の要素はモデルの記号のブロックに置かれます。
	/// </summary>
	public sealed class SymbolMap : ReferenceMap<SymbolItem>
	{
		internal SymbolMap(Model model)
			: base(model, model.ElementBlocks.Symbol)
		{
		}

		/// <summary>要素が記号を参照する（<see cref="ISymbolElement"/> である）かどうかを調べます。</summary>
		protected override bool IsReference(Element element)
		{
			return element is ISymbolElement;
		}
	}
}
