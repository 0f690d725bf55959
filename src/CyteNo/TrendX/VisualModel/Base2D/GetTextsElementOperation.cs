namespace CyteNo.TrendX.VisualModel.Base2D
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素の文字列を、要素を訪れた順にすべて集める操作です。
	/// </summary>
	public sealed class GetTextsElementOperation : ElementOperation
	{
		private readonly List<TextItem> texts = new List<TextItem>();

		/// <summary>操作を初期化します。</summary>
		public GetTextsElementOperation()
			: base(false, false, false, false)
		{
		}

		/// <summary>集めた文字列を取得します。</summary>
		public List<TextItem> Texts
		{
			get { return this.texts; }
		}
	}
}
