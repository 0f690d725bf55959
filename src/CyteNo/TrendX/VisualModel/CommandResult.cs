namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドの実行結果を表します。
	/// </summary>
	public enum CommandResult
	{
		/// <summary>コマンドは実行中です。</summary>
		None,
		/// <summary>コマンドは成功しました。</summary>
		Success,
		/// <summary>コマンドは取り消されました。</summary>
		Cancel,
		/// <summary>パラメータが正しくないため、コマンドは実行されませんでした。</summary>
		InvalidParameter,
	}
}
