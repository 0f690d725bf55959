namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// モデルの要素のブロック (本体、部品、記号、カーソル) です。
	/// </summary>
	public sealed class ElementBlockCollection
	{
		internal ElementBlockCollection(Model model)
		{
			this.Main = new ElementBlock(model, true, false);
			this.Part = new ElementBlock(model, false, false);
			this.Symbol = new ElementBlock(model, false, false);
			this.Cursor = new ElementBlock(model, true, true);
		}

		/// <summary>図面の本体の要素のブロックを取得します。</summary>
		public ElementBlock Main { get; private set; }

		/// <summary>部品の定義の要素のブロックを取得します。</summary>
		public ElementBlock Part { get; private set; }

		/// <summary>記号の定義の要素のブロックを取得します。</summary>
		public ElementBlock Symbol { get; private set; }

		/// <summary>コマンドの入力中の要素 (カーソル) のブロックを取得します。</summary>
		public ElementBlock Cursor { get; private set; }

		/// <summary>ビューに描かれるブロック (本体、カーソル) を描く順に取得します。</summary>
		public IEnumerable<ElementBlock> Visibles
		{
			get
			{
				yield return this.Main;
				yield return this.Cursor;
			}
		}

		internal IEnumerable<ElementBlock> All
		{
			get
			{
				yield return this.Main;
				yield return this.Part;
				yield return this.Symbol;
				yield return this.Cursor;
			}
		}
	}
}
