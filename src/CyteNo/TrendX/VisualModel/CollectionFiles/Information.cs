namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	/// <summary>
	/// コレクション ファイルの情報です。
	/// </summary>
	internal static class Information
	{
		/// <summary>新しい部品コレクション ファイルに記録する版（<see cref="PartCollectionFile"/> が作る表の形、<see cref="Database.Part.PartCollection01"/>）です。</summary>
		public const string VERSION = "01";
	}
}
