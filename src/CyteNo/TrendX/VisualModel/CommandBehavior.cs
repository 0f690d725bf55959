namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="CommandFactory"/> がコマンドを始めるときの振る舞いを表します。
	/// </summary>
	public enum CommandBehavior
	{
		/// <summary>実行中のコマンドを取り消して始め、最近使ったコマンドに加えます。</summary>
		Default,
		/// <summary>最近使ったコマンドに加えずに始めます。</summary>
		NoRecent,
	}
}
