namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの部品を番号で持つマップを表します。部品の要素はモデルの部品のブロックに置かれます。
	/// </summary>
	public sealed class PartMap : ReferenceMap<PartItem>
	{
		internal PartMap(Model model)
			: base(model, model.ElementBlocks.Part)
		{
		}

		/// <summary>要素が部品を参照するかどうか（記号を参照しない <see cref="IReferenceElement"/> かどうか）を調べます。</summary>
		protected override bool IsReference(Element element)
		{
			return element is IReferenceElement && !(element is ISymbolElement);
		}
	}
}
