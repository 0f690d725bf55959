namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの選択が変わったかどうかを記録します。モデルに加えると、選択が変わるたびに <see cref="IsChanged"/> が真になります。
	/// </summary>
	public class SelectionWatcher
	{
		/// <summary>最初の状態を指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="isChanged">最初から変わったものとして扱う場合は <see langword="true"/>。</param>
		public SelectionWatcher(bool isChanged)
		{
			this.IsChanged = isChanged;
		}

		/// <summary>選択が変わったかどうかを取得または設定します。読み手は変化を処理したら偽に戻します。</summary>
		public bool IsChanged { get; set; }
	}
}
