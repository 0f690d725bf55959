namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// コレクション ファイルの設定ダイアログの文字列です。
	/// </summary>
	internal static class AppResources
	{
		public const string CollectionFileNewDialogTitle = "新しいコレクション ファイル";
		public const string CollectionFileCreationMessage = "コレクション ファイル {0} を作成できませんでした。";
		public const string CollectionFileAddDialogTitle = "コレクション ファイルの追加";
		public const string CollectionFileAdditionMessage = "{0}のコレクション ファイルではありません。";
		public const string CollectionFileAdditionFilesMessage = "追加できないファイルがあります。\n";
		public const string CollectionFileAdditionDialogTitle = "コレクション ファイルの選択";
		public const string CollectionFileAdditionMessage2 = "{0} は{1}のコレクション ファイルではありません。";
	}
}
