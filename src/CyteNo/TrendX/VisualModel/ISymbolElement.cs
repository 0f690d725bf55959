namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 記号のマップ（<see cref="SymbolMap"/>）の項目を参照する要素を表します。ほかの <see cref="IReferenceElement"/> は部品を参照します。
	/// </summary>
	public interface ISymbolElement : IReferenceElement
	{
	}
}
