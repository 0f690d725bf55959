namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using CyteNo.TrendX.Collections.Tree;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// モデルの要素を木 (<see cref="Tree{T}"/>) の形で持つブロックです。要素は <see cref="ElementIterator"/>
	/// で走査し、挿入します。木の変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public partial class ElementBlock : IDisposable
	{
		private readonly Tree<Element> tree = new Tree<Element>(true);
		private readonly Model model;
		private readonly bool isVisible;
		private readonly bool isCursor;

		/// <summary>モデルに属するブロックを初期化します。</summary>
		/// <param name="model">ブロックの属するモデル。ない場合は null。</param>
		/// <param name="isVisible">ブロックの要素がビューに描かれるとき true。</param>
		/// <param name="isCursor">コマンドの入力中の要素 (カーソル) を描くブロックのとき true。</param>
		public ElementBlock(Model model, bool isVisible, bool isCursor)
		{
			this.model = model;
			this.isVisible = isVisible;
			this.isCursor = isCursor;
		}

		/// <summary>ブロックの属するモデルを取得します。ない場合は null。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>要素を持つ木を取得します。</summary>
		public Tree<Element> Tree
		{
			get { return this.tree; }
		}

		/// <summary>ブロックの要素がビューに描かれるかどうかを取得します。</summary>
		public bool IsVisible
		{
			get { return this.isVisible; }
		}

		/// <summary>コマンドの入力中の要素 (カーソル) を描くブロックかどうかを取得します。</summary>
		public bool IsCursor
		{
			get { return this.isCursor; }
		}

		/// <summary>カーソルとして描く要素の数 (子孫を含む) を取得します。</summary>
		public int CursorDepth
		{
			get { return this.tree.ItemsCount; }
		}

		/// <summary>ブロックが要素を持つかどうかを取得します。</summary>
		public bool HasElements
		{
			get { return this.tree.HasItems; }
		}

		/// <summary>
		/// 条件に合うすべての要素に操作を適用します。条件にブロックの名前 (MainIncluded、PartIncluded、
		/// SymbolIncluded) があれば、モデルのそれらのブロックにも適用します。操作が
		/// <see cref="ElementOperation.Aborts"/> を立てると残りの要素には適用しません。
		/// </summary>
		/// <returns>一つ以上の要素が操作を受け付けたとき true。</returns>
		public bool Operate(ElementOperation operation, ElementIteratorFilter filter)
		{
			if (operation == null)
				throw new ArgumentNullException("operation");
			const ElementIteratorFilter blockFilters = ElementIteratorFilter.MainIncluded | ElementIteratorFilter.PartIncluded | ElementIteratorFilter.SymbolIncluded;
			var blocks = new List<ElementBlock> { this };
			if (this.model != null) {
				ElementBlockCollection collection = this.model.ElementBlocks;
				if ((filter & ElementIteratorFilter.MainIncluded) != 0 && !blocks.Contains(collection.Main))
					blocks.Add(collection.Main);
				if ((filter & ElementIteratorFilter.PartIncluded) != 0 && !blocks.Contains(collection.Part))
					blocks.Add(collection.Part);
				if ((filter & ElementIteratorFilter.SymbolIncluded) != 0 && !blocks.Contains(collection.Symbol))
					blocks.Add(collection.Symbol);
			}
			bool operated = false;
			foreach (ElementBlock block in blocks) {
				if (operation.Aborts)
					break;
				var iterator = new ElementIterator(block);
				iterator.Filter = filter & ~blockFilters;
				operated |= iterator.Operate(operation);
			}
			return operated;
		}

		/// <summary>
		/// セクションに置いたブロックのすべての要素の外接矩形 (三次元ではワールドの座標) を返します。要素がなければ
		/// 空の矩形です。
		/// </summary>
		/// <param name="section">要素を置くセクション。null なら根のセクション。</param>
		/// <param name="type">外接矩形の種類。</param>
		/// <param name="view">外接矩形を求めるビュー。ない場合は null。</param>
		public Rect3D GetBounds(Section section, ElementBoundsType type, View view)
		{
			var operation = new GetBoundsElementOperation(this.model, view, type);
			var iterator = new ElementIterator(this) { Section = section };
			iterator.Operate(operation);
			return operation.ResultBounds ?? Rect3D.Empty;
		}

		/// <summary>すべての要素を取り除きます。記録中の編集では元に戻せます。</summary>
		public void Clear()
		{
			this.tree.RemoveAll();
		}

		/// <summary>要素の資源を解放します。</summary>
		public void Dispose()
		{
			this.tree.Dispose();
		}
	}
}
