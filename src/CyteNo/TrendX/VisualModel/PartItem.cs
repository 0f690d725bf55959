namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 部品（名前で参照され、配置するたびに要素が写される要素のまとまり）を表します。
	/// </summary>
	public sealed class PartItem : ReferenceItem<PartItem>
	{
	}
}
