namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="ReferenceRootElement"/> を作るファクトリを表します。文書から項目の根を読み込むときに名前で見つけられます。
	/// </summary>
	internal sealed class ReferenceRootElementFactory : ElementFactory
	{
		static readonly ReferenceRootElementFactory instance = new ReferenceRootElementFactory();

		ReferenceRootElementFactory()
		{
		}

		/// <summary>ファクトリのただ 1 つのインスタンスを取得します。</summary>
		public static ReferenceRootElementFactory Instance
		{
			get { return instance; }
		}

		public override Element CreateElement()
		{
			return new ReferenceRootElement();
		}
	}
}
