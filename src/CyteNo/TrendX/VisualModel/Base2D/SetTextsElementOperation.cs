namespace CyteNo.TrendX.VisualModel.Base2D
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素に文字列を戻す操作です。要素は訪れた順に <see cref="Texts"/> の先頭から自身の文字列の数だけ取り、
	/// 取ったものを取り除きます (<see cref="GetTextsElementOperation"/> で集めた順と同じです)。
	/// </summary>
	public sealed class SetTextsElementOperation : ElementOperation
	{
		private readonly List<TextItem> texts;

		/// <summary>戻す文字列を指定して操作を初期化します。</summary>
		public SetTextsElementOperation(IEnumerable<TextItem> texts)
			: base(true, true, true, false)
		{
			if (texts == null)
				throw new System.ArgumentNullException("texts");
			this.texts = new List<TextItem>(texts);
		}

		/// <summary>まだ要素に戻していない文字列を取得します。</summary>
		public List<TextItem> Texts
		{
			get { return this.texts; }
		}
	}
}
