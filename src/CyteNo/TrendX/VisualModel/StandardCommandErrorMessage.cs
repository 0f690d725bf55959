namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドマネージャが利用者に知らせる標準のメッセージを表します。
	/// </summary>
	public enum StandardCommandErrorMessage
	{
		/// <summary>メッセージはありません。</summary>
		None,
		/// <summary>成功しました。</summary>
		Success,
		/// <summary>要素を選択してください。</summary>
		ElementSelected,
		/// <summary>編集できない要素が選択されています。</summary>
		UneditableElementSelected,
		/// <summary>編集できません。</summary>
		Uneditable,
		/// <summary>制限により実行できません。</summary>
		Restriction,
		/// <summary>部品の範囲が有効領域の外にあります。</summary>
		InvalidPartBounds,
		/// <summary>意匠属性のプロパティは変更できません。</summary>
		CannotChangeDesignAttributeProperty,
	}
}
