namespace CyteNo.TrendX.VisualModel.Elements.Common
{
	/// <summary>
	/// モデルのどのマップにも属さない要素を置くブロックです。コレクションから読み込んだ部品や記号の要素が、
	/// モデルに加えられるまでここに置かれます。表示されず、モデルの元に戻す記録にも入りません。
	/// </summary>
	public sealed class UserElementBlock : ElementBlock
	{
		private readonly string name;

		/// <summary>モデルと、ブロックが何を置くかを示す名前を指定して、空のブロックを初期化します。</summary>
		public UserElementBlock(Model model, string name)
			: base(model, false, false)
		{
			this.name = name;
		}

		/// <summary>ブロックが何を置くかを示す名前を取得します。</summary>
		public string Name
		{
			get { return this.name; }
		}
	}
}
