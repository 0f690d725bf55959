/*
 * Binds the Symbol collection type to one static default folder and, on request, builds a
 * SymbolCollectionFile from the path of a given file.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	/// <summary>
	/// Symbolモデルコレクションファイルの設定 の、概要の説明です
	/// </summary>
	public sealed class SymbolCollectionFileSetting : CollectionFileSetting
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SymbolCollectionFileSetting()
			: base( CollectionFileType.Symbol )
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
			// Each instance returns the same static value, which stays null until DefaultFolder is
			// set.
			return DefaultFolder;
		}

		//#########################################################################
		//メソッド

		/// <summary>
		/// 新規コレクション作成
		/// </summary>
		public override CollectionFile CreateCollection( File file )
		{
			// Uses only file.Path; passing a null file throws before any collection is made.
			return new SymbolCollectionFile( file.Path );
		}
	}//class
}
