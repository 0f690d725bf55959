namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// <see cref="RecentCommandList"/> の 1 つのコマンドを表します。
	/// </summary>
	public sealed class RecentCommandListItem
	{
		/// <summary>コマンドのファクトリとパラメータを指定して、項目を初期化します。</summary>
		public RecentCommandListItem(CommandFactory factory, object parameter)
		{
			this.Factory = factory;
			this.Parameter = parameter;
		}

		/// <summary>コマンドを作るファクトリを取得します。</summary>
		public CommandFactory Factory { get; private set; }

		/// <summary>コマンドのパラメータを取得します。</summary>
		public object Parameter { get; private set; }
	}
}
