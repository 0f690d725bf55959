namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 素材がブラシを作るときに、描画コンテキストと要素の情報を渡します。
	/// </summary>
	public abstract class ElementBrushParameter
	{
		readonly ElementDrawContext context;
		readonly OperationElementModifier modifier;
		readonly ElementStates states;

		/// <summary>描画コンテキスト、要素の操作修飾子、要素の状態を指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="modifier">要素の操作修飾子。</param>
		/// <param name="states">要素の状態。</param>
		protected ElementBrushParameter(ElementDrawContext context, OperationElementModifier modifier, ElementStates states)
		{
			this.context = context;
			this.modifier = modifier;
			this.states = states;
		}

		/// <summary>描画コンテキストを取得します。</summary>
		public ElementDrawContext Context
		{
			get { return this.context; }
		}

		/// <summary>要素の操作修飾子を取得します。</summary>
		public OperationElementModifier Modifier
		{
			get { return this.modifier; }
		}

		/// <summary>要素の状態を取得します。</summary>
		public ElementStates States
		{
			get { return this.states; }
		}
	}
}
