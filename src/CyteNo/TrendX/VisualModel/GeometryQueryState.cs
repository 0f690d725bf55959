namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Collections.Tree;

	/// <summary>
	/// 形状の検索 (<see cref="Model.BeginGeometryQuery"/>) の状態です。<see cref="Model.EndGeometryQuery"/>
	/// で受け取った状態を次の <see cref="Model.BeginGeometryQuery"/> に渡すと、同じセクションと範囲で、モデルの
	/// 要素が変わっていなければ、検索の結果がそのまま使われます。
	/// </summary>
	public struct GeometryQueryState
	{
		internal readonly Section Section;
		internal readonly GeometryQueryRange Range;
		internal readonly int Version;
		internal readonly HashSet<TreeItemNode<Element>> Results;

		internal GeometryQueryState(Section section, GeometryQueryRange range, int version, HashSet<TreeItemNode<Element>> results)
		{
			this.Section = section;
			this.Range = range;
			this.Version = version;
			this.Results = results;
		}
	}
}
