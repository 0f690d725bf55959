namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素を、それを描く標準の要素 (線、面、文字列など) に分解する操作です。要素は分解したものを
	/// <see cref="AddElement"/> で渡します。標準の要素自身はそのまま (または複製を) 渡します。
	/// </summary>
	public class DisassembleElementOperation : ElementOperation
	{
		private readonly bool clonesStandardElement;
		private readonly List<Element> elements = new List<Element>();

		/// <summary>操作を初期化します。</summary>
		/// <param name="clonesStandardElement">標準の要素自身を渡すとき、複製を渡すなら true。</param>
		public DisassembleElementOperation(bool clonesStandardElement)
			: base(true, false, false)
		{
			this.clonesStandardElement = clonesStandardElement;
		}

		/// <summary>標準の要素自身を渡すとき複製を渡すかどうかを取得します。</summary>
		public bool ClonesStandardElement
		{
			get { return this.clonesStandardElement; }
		}

		/// <summary>分解した要素を、渡された順に取得します。</summary>
		public IList<Element> Elements
		{
			get { return this.elements; }
		}

		/// <summary>分解した要素を加えます。</summary>
		public void AddElement(Element element)
		{
			if (element == null)
				throw new System.ArgumentNullException("element");
			this.elements.Add(element);
		}

		protected override void Reset()
		{
			base.Reset();
			this.elements.Clear();
		}
	}
}
