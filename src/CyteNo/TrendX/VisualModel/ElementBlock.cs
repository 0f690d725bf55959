namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// モデルの要素を木の形で持つブロックです。要素は <see cref="ElementIterator"/> で走査し、挿入します。
	/// </summary>
	public class ElementBlock : IDisposable
	{
		private readonly List<ElementNode> roots = new List<ElementNode>();
		private readonly Model model;

		/// <summary>モデルに属するブロックを初期化します。</summary>
		public ElementBlock(Model model)
		{
			this.model = model;
		}

		/// <summary>ブロックの属するモデルを取得します。ない場合は null。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>最上位の節を取得します。</summary>
		public IReadOnlyList<ElementNode> Roots
		{
			get { return this.roots; }
		}

		internal List<ElementNode> RootList
		{
			get { return this.roots; }
		}

		/// <summary>ブロックが要素を持つかどうかを取得します。</summary>
		public bool HasElements
		{
			get { return this.roots.Count != 0; }
		}

		/// <summary>ブロックの要素の数を、子孫を含めて取得します。</summary>
		public int Count
		{
			get
			{
				int count = 0;
				var iterator = new ElementIterator(this);
				while (iterator.SeekNext())
					count++;
				return count;
			}
		}

		/// <summary>
		/// 条件に合うすべての要素に操作を適用します。操作が <see cref="ElementOperation.Aborts"/> を立てると
		/// 残りの要素には適用しません。
		/// </summary>
		/// <returns>一つ以上の要素が操作を受け付けたとき true。</returns>
		public bool Operate(ElementOperation operation, ElementIteratorFilter filter)
		{
			var iterator = new ElementIterator(this);
			iterator.Filter = filter;
			bool operated = false;
			while (!operation.Aborts && iterator.SeekNext()) {
				if (iterator.Operate(operation))
					operated = true;
			}
			return operated;
		}

		/// <summary>すべての要素を取り除きます。</summary>
		public void Clear()
		{
			this.roots.Clear();
		}

		/// <summary>すべての要素を取り除きます。</summary>
		public void Dispose()
		{
			this.Clear();
		}
	}
}
