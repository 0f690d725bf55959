namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 実行中のコマンドの状態（入力の対象、受け取ったメッセージ、結果）を表します。
	/// </summary>
	public class CommandState
	{
		/// <summary>新しいコマンドの状態を初期化します。</summary>
		public CommandState()
		{
			this.IsFirstAction = true;
		}

		/// <summary>コマンドの表示名を取得または設定します。</summary>
		public string Label { get; set; }

		/// <summary>入力位置を求める対象を取得または設定します。</summary>
		public InputTarget InputTarget { get; set; }

		/// <summary>入力を受ける断面のキーを取得または設定します。</summary>
		public uint? InputSection { get; set; }

		/// <summary>コマンドがまだ最初の操作を終えていないかどうかを取得または設定します。</summary>
		public bool IsFirstAction { get; set; }

		/// <summary>処理中のメッセージを取得します。</summary>
		public CommandMessage Message { get; internal set; }

		/// <summary>コマンドの実行結果を取得または設定します。</summary>
		public CommandResult Result { get; set; }

		/// <summary>派生クラスの処理を打ち切ってコマンドマネージャへ戻るべきかどうかを取得または設定します。</summary>
		public bool MustReturn { get; set; }

		/// <summary>コマンドが終わったかどうか（結果が決まったかどうか）を取得します。</summary>
		public bool IsFinished
		{
			get { return this.Result != CommandResult.None; }
		}
	}
}
