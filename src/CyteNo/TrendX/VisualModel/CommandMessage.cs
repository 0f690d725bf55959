namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドマネージャが実行中のコマンドへ送るメッセージを表します。
	/// </summary>
	public enum CommandMessage
	{
		/// <summary>メッセージはありません。</summary>
		None = 0,
		/// <summary>コマンドを取り消します。</summary>
		Cancel = 1,
		/// <summary>コマンドを初めからやり直します。</summary>
		Restart = 2,
		/// <summary>コマンドの入力を確定します。</summary>
		Commit = 3,
		/// <summary>項目の選択を求めます。</summary>
		Select = 4,
		/// <summary>図形マップが変わりました。</summary>
		FigureMapChanged = 5,
		/// <summary>コマンドが既定の処理をする利用者定義のメッセージです。</summary>
		IsDefaultFlag = 0x100,
		/// <summary>利用者定義のメッセージの始まりです。</summary>
		User = 0x1000,
		/// <summary>利用者定義のメッセージ 0。</summary>
		User0 = User,
		/// <summary>利用者定義のメッセージ 1。</summary>
		User1 = User + 1,
	}
}
