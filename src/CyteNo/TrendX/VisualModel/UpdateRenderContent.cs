namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 再描画する内容を表します。内容は名前で区別され、同じ内容は同じインスタンスで表されます。
	/// </summary>
	public sealed class UpdateRenderContent
	{
		/// <summary>すべての内容。</summary>
		public static readonly UpdateRenderContent All = new UpdateRenderContent("All");

		/// <summary>背景（シート、グリッド、ホーム領域を含みます）。</summary>
		public static readonly UpdateRenderContent Background = new UpdateRenderContent("Background");

		/// <summary>モデルの要素。</summary>
		public static readonly UpdateRenderContent Element = new UpdateRenderContent("Element");

		/// <summary>コマンドが描くカーソルなどの要素。</summary>
		public static readonly UpdateRenderContent Command = new UpdateRenderContent("Command");

		readonly string name;

		/// <summary>名前を指定して、新しい再描画内容を初期化します。</summary>
		/// <param name="name">内容の名前。</param>
		public UpdateRenderContent(string name)
		{
			this.name = name;
		}

		/// <summary>内容の名前を取得します。</summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>内容の名前を返します。</summary>
		public override string ToString()
		{
			return this.name;
		}
	}
}
