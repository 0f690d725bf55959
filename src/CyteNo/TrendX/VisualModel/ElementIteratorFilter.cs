namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の走査が訪れる要素の条件を表します。値を組み合わせると、すべての条件を満たす要素だけを訪れます。
	/// 値 0 の名前 (None、All など) は条件を加えません。ブロックの名前 (MainIncluded など) は
	/// <see cref="ElementBlock.Operate"/> で操作するブロックを表し、要素の条件ではありません。
	/// </summary>
	[Flags]
	public enum ElementIteratorFilter : uint
	{
		/// <summary>すべての要素を訪れます。</summary>
		None = 0,
		/// <summary>すべての要素を訪れます。</summary>
		All = None,
		/// <summary>何も除かない既定の条件です。すべての要素を訪れます。</summary>
		DefaultIgnoreNothing = None,
		/// <summary>表示されない要素も訪れます。条件を加えません。</summary>
		Unvisible = None,
		/// <summary>編集できない要素も訪れます。条件を加えません。</summary>
		Uneditable = None,
		/// <summary>表の要素も訪れます。要素の型は呼び出し側が確かめます。条件を加えません。</summary>
		Table2D = None,
		/// <summary>無効 (<see cref="ElementStates.Disabled"/>) でない要素だけを訪れます。</summary>
		ElementVisible = 0x1,
		/// <summary>表示されるレイヤーの要素だけを訪れます。</summary>
		LayerVisible = 0x2,
		/// <summary>要素が無効でなく、レイヤーが表示される要素だけを訪れます。</summary>
		Visible = ElementVisible | LayerVisible,
		/// <summary>選択された要素だけを、入れ子の深さによらず訪れます。</summary>
		Selected = 0x4,
		/// <summary>選択された要素だけを訪れます。</summary>
		SelectedOnly = Selected,
		/// <summary>図形やグループの中のものも含め、選択された要素だけを訪れます。</summary>
		Internal = Selected,
		/// <summary>
		/// 編集できる要素だけを訪れます。要素がロック (<see cref="ElementStates.Locked"/>) されておらず、
		/// レイヤーが検索できるものです。
		/// </summary>
		Editable = 0x8,
		/// <summary>子の要素を持つ要素だけを訪れます。</summary>
		Group = 0x10,
		/// <summary><see cref="VisualModel.IFigureElement"/> を実装する要素だけを訪れます。</summary>
		IFigureElement = 0x20,
		/// <summary><see cref="IUniformElement"/> を実装する要素だけを訪れます。</summary>
		HasUniformData = 0x40,
		/// <summary><see cref="ICoordinateSystemElement"/> を実装する要素だけを訪れます。</summary>
		HasLocalPosition = 0x80,
		/// <summary>
		/// 選択の単位の要素 (選択され、選択された祖先を持たないもの。トラッカーが付くもの) だけを訪れます。
		/// </summary>
		Tracked = 0x100,
		/// <summary>選択の単位の要素を訪れます。</summary>
		Normal = Tracked,
		/// <summary>選択の単位の要素を訪れます。</summary>
		Panel = Tracked,
		/// <summary>選択の単位の要素を訪れます。</summary>
		Customized = Tracked,
		/// <summary>
		/// 選択の単位の要素を一つのまとまりとして訪れ、その子孫には入りません。
		/// </summary>
		ByPart = Tracked | 0x200,
		/// <summary>操作するブロックに、モデルの本体のブロックを加えます。</summary>
		MainIncluded = 0x1000,
		/// <summary>操作するブロックに、モデルの部品のブロックを加えます。</summary>
		PartIncluded = 0x2000,
		/// <summary>操作するブロックに、モデルの記号のブロックを加えます。</summary>
		SymbolIncluded = 0x4000,
	}
}
