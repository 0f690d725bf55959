namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の走査が訪れる要素の条件を表します。値を組み合わせると、すべての条件を満たす要素だけを訪れます。
	/// None はすべての要素を訪れます。
	/// </summary>
	[Flags]
	public enum ElementIteratorFilter
	{
		/// <summary>すべての要素を訪れます。</summary>
		None = 0,
		/// <summary>無効 (<see cref="ElementStates.Disabled"/>) でない要素だけを訪れます。</summary>
		ElementVisible = 0x1,
		/// <summary>表示されるレイヤーの要素だけを訪れます。</summary>
		LayerVisible = 0x2,
		/// <summary>要素が無効でなく、レイヤーが表示される要素だけを訪れます。</summary>
		Visible = ElementVisible | LayerVisible,
		/// <summary>選択された要素だけを訪れます。</summary>
		Selected = 0x4,
		/// <summary>選択された要素だけを訪れます。</summary>
		SelectedOnly = Selected,
		/// <summary>検索できる (編集できる) レイヤーの要素だけを訪れます。</summary>
		Editable = 0x8,
		/// <summary>子の要素を持つ要素だけを訪れます。</summary>
		Group = 0x10,
		/// <summary><see cref="VisualModel.IFigureElement"/> を実装する要素だけを訪れます。</summary>
		IFigureElement = 0x20,
		/// <summary><see cref="IUniformElement"/> を実装する要素だけを訪れます。</summary>
		HasUniformData = 0x40,
		/// <summary><see cref="ICoordinateSystemElement"/> を実装する要素だけを訪れます。</summary>
		HasLocalPosition = 0x80,
	}
}
