/*
 * Ties the Material3D collection type to a folder held in one static value, and builds a
 * MaterialCollectionFile from a given file's path when a new collection is requested.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	/// <summary>
	/// 3次元物性コレクションファイルの設定 の、概要の説明です
	/// </summary>
	public sealed class Material3DCollectionFileSetting : CollectionFileSetting
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Material3DCollectionFileSetting()
			: base( CollectionFileType.Material3D )
		{
		}

		//#########################################################################
		//static プロパティ

		private static string _defaultFolder;

		/// <summary>
		/// 取得、設定：既定のフォルダ
		/// </summary>
		public static string DefaultFolder
		{
			get { return _defaultFolder; }
			set { _defaultFolder = value; }
		}

		protected override string GetDefaultFolder()
		{
			// Reads the static property, so all instances share one folder; it is null until
			// DefaultFolder is assigned.
			return DefaultFolder;
		}

		//#########################################################################
		//メソッド

		/// <summary>
		/// 新規コレクション作成
		/// </summary>
		public override CollectionFile CreateCollection( File file )
		{
			// Only the file's Path is passed on; a null file throws here.
			return new MaterialCollectionFile( file.Path );
		}
	}//class
}
