namespace CyteNo.TrendX.VisualModel.Media
{
	using System.Printing;

	/// <summary>
	/// XPS (System.Printing) で印刷するときのプロパティです。印刷キューと印刷チケットを持ち、初めはローカルの
	/// 印刷サーバーの既定の印刷キューとそのユーザーの印刷チケットです。
	/// </summary>
	public class Properties2 : PrintProperties
	{
		/// <summary>既定の印刷キューで初期化します。</summary>
		public Properties2()
		{
			this.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
			this.PrintTicket = this.PrintQueue.UserPrintTicket ?? this.PrintQueue.DefaultPrintTicket;
		}

		/// <summary>印刷キューを取得または設定します。</summary>
		public PrintQueue PrintQueue { get; set; }

		/// <summary>印刷チケットを取得または設定します。</summary>
		public PrintTicket PrintTicket { get; set; }
	}
}
