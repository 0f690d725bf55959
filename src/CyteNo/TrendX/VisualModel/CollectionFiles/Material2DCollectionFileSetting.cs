namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	/// <summary>
	/// 2 次元のマテリアルのコレクション ファイルの設定を表します。
	/// </summary>
	public sealed class Material2DCollectionFileSetting : CollectionFileSetting
	{
		/// <summary>空の設定を初期化します。</summary>
		public Material2DCollectionFileSetting()
			: base(CollectionFileType.Material2D)
		{
		}

		/// <summary>新しいファイルを置く既定のフォルダを取得または設定します。設定されるまでは <see langword="null"/>。</summary>
		public static string DefaultFolder { get; set; }

		/// <summary><see cref="DefaultFolder"/> を返します。</summary>
		protected override string GetDefaultFolder()
		{
			return DefaultFolder;
		}

		/// <summary>ファイルを開くマテリアルのコレクション ファイルを作成します。</summary>
		public override CollectionFile CreateCollection(File file)
		{
			return new MaterialCollectionFile(file.Path);
		}
	}
}
