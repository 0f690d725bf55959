namespace CyteNo.TrendX.VisualModel.Media
{
	using System.Drawing.Printing;

	/// <summary>
	/// GDI (System.Drawing) で印刷するときのプロパティです。プリンターとページの設定を持ち、初めはシステムの
	/// 既定のプリンターの設定です。
	/// </summary>
	public class PrintPropertiesGdi : PrintProperties
	{
		/// <summary>既定のプリンターの設定で初期化します。</summary>
		public PrintPropertiesGdi()
		{
			this.PrinterSettings = new PrinterSettings();
			this.PageSettings = new PageSettings(this.PrinterSettings);
		}

		/// <summary>プリンターの設定を取得または設定します。</summary>
		public PrinterSettings PrinterSettings { get; set; }

		/// <summary>ページ (用紙の大きさ、向き) の設定を取得または設定します。</summary>
		public PageSettings PageSettings { get; set; }
	}
}
