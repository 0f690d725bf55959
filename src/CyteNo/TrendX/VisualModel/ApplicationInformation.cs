namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルの文書を作るアプリケーションと、文書の形式を表します。
	/// </summary>
	public sealed class ApplicationInformation
	{
		/// <summary>既定の形式の情報を初期化します。</summary>
		public ApplicationInformation()
		{
			this.DocumentFormat = "TrendX.NET";
			this.ValidatesDocumentFormatVersion = true;
		}

		/// <summary>アプリケーションの名前を取得または設定します。</summary>
		public string Name { get; set; }

		/// <summary>アプリケーションの版を取得または設定します。</summary>
		public string Version { get; set; }

		/// <summary>アプリケーションの説明を取得または設定します。</summary>
		public string Description { get; set; }

		/// <summary>文書の形式の名前を取得または設定します。読み込む文書はこの形式でなければなりません。</summary>
		public string DocumentFormat { get; set; }

		/// <summary>文書の形式の版を取得または設定します。</summary>
		public uint DocumentFormatVersion { get; set; }

		/// <summary>
		/// 読み込む文書の形式の版が <see cref="DocumentFormatVersion"/> を超えないことを確かめるかどうかを
		/// 取得または設定します。
		/// </summary>
		public bool ValidatesDocumentFormatVersion { get; set; }
	}
}
