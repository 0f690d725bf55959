namespace CyteNo.TrendX.VisualModel.Commands
{
	/// <summary>
	/// 要素を選択するコマンドの設定を表します。<see cref="UI.SelectRibbonBar"/> が編集します。
	/// </summary>
	public sealed class SelectCommandParameter : CommandParameter
	{
		string objectType;
		bool isLocked;

		/// <summary>コマンドマネージャを指定して、設定を初期化します。</summary>
		/// <param name="manager">設定を持つコマンドマネージャ。</param>
		public SelectCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>選択する要素の種類（要素ファクトリの名前）を取得または設定します。<see langword="null"/> ならすべての種類。</summary>
		public string ObjectType
		{
			get { return this.objectType; }
			set
			{
				if (this.objectType == value)
					return;
				this.objectType = value;
				this.RaiseChanged("ObjectType");
			}
		}

		/// <summary>選択を固定する（選択の後も選択コマンドを続ける）かどうかを取得または設定します。</summary>
		public bool IsLocked
		{
			get { return this.isLocked; }
			set
			{
				if (this.isLocked == value)
					return;
				this.isLocked = value;
				this.RaiseChanged("IsLocked");
			}
		}
	}
}
