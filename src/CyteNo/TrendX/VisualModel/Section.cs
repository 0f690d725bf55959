namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの区画 (セクション) を表します。要素の二次元の座標はセクションの座標で表されます。
	/// (Its members - Key, Model, Sheet, CoordinateSystem, CoordinateSystemChanged - are still to be
	/// written; see README's "Left out".)
	/// </summary>
	public class Section
	{
	}
}
