namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 名前の付いたコマンドの並び（コマンド セット）を表します。<see cref="CommandSetRibbonBar"/> がボタンとして並べます。
	/// </summary>
	public sealed class CommandSet
	{
		readonly CommandSetItem[] items;

		/// <summary>項目を指定して、コマンド セットを初期化します。</summary>
		/// <param name="items">セットの項目。</param>
		public CommandSet(params CommandSetItem[] items)
		{
			this.items = items ?? new CommandSetItem[0];
		}

		/// <summary>セットの項目を取得します。</summary>
		public CommandSetItem[] Items
		{
			get { return this.items; }
		}
	}
}
