namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 記号（名前で参照され、要素やマテリアルが参照したまま描く要素のまとまり）を表します。
	/// </summary>
	public sealed partial class SymbolItem : ReferenceItem<SymbolItem>
	{
	}
}
