using System;
using System.Collections.Generic;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素のまとまりを番号で参照できるようにする項目（部品、記号）のマップの基本クラスを表します。
	/// </summary>
	/// <remarks>
	/// 項目の要素は、要素ブロックの最上位に置かれる項目の根の要素（キーを持ちます）の子孫です。
	/// 項目は <see cref="Add(T)"/> で加えると根の要素が作られ、<see cref="Remove(uint)"/> で取り除くと根の要素も取り除かれます。
	/// </remarks>
	/// <typeparam name="T">項目の型。</typeparam>
	public abstract class ReferenceMap<T> : MapBase<T> where T : ReferenceItem<T>, ISimpleUndoItem
	{
		readonly Model model;
		readonly ElementBlock block;

		/// <summary>モデルと、項目の要素を置く要素ブロックを指定して、マップを初期化します。</summary>
		protected ReferenceMap(Model model, ElementBlock block)
			: base(model.UndoEngine)
		{
			this.model = model;
			this.block = block;
		}

		/// <summary>マップを持つモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>項目の要素を置く要素ブロックを取得します。</summary>
		public ElementBlock ElementBlock
		{
			get { return this.block; }
		}

		/// <summary>項目を新しい番号で加え、項目の要素の根を作ります。</summary>
		/// <param name="item">加える項目。</param>
		/// <returns>項目の番号。</returns>
		public new uint Add(T item)
		{
			uint key = base.Add(item);
			var iterator = new ElementIterator(this.block);
			iterator.Insert(new ReferenceRootElement(key), ElementRelationship.Root);
			return key;
		}

		/// <summary>項目をその要素とともに取り除きます。</summary>
		/// <param name="key">取り除く項目の番号。</param>
		/// <returns>項目があった場合は <see langword="true"/>。</returns>
		public new bool Remove(uint key)
		{
			var root = this.GetElementsRoot(key);
			if (root != null)
				root.Remove();
			return base.Remove(key);
		}

		/// <summary>項目の要素の根にある走査を作成します。<see cref="ElementIterator.SetScope"/> の後の <see cref="ElementIterator.SeekNext"/> で項目の要素をたどれます。</summary>
		/// <param name="key">項目の番号。</param>
		/// <returns>根にある走査。項目の根がない場合は <see langword="null"/>。</returns>
		public ElementIterator GetElementsRoot(uint key)
		{
			var iterator = new ElementIterator(this.block);
			while (iterator.SeekNext())
			{
				var root = iterator.Element as ReferenceRootElement;
				if (root != null && root.Key == key)
					return iterator;
			}
			return null;
		}

		/// <summary>項目の要素（子孫の構造を含みます）の複製を、指定した走査の位置との関係で指定した位置に挿入します。走査は動きません。</summary>
		/// <param name="key">項目の番号。</param>
		/// <param name="target">挿入する位置の基準の走査。</param>
		/// <param name="relationship">最初の要素の位置。続く最上位の要素はその後に並びます。</param>
		public void CopyElements(uint key, ElementIterator target, ElementRelationship relationship)
		{
			if (target == null)
				throw new ArgumentNullException("target");
			var source = this.GetElementsRoot(key);
			if (source == null)
				throw new KeyNotFoundException();

			int rootDepth = source.Node.Depth;
			var parents = new List<ElementIterator> { null };
			ElementIterator previousTop = null;
			source.SetScope();
			try
			{
				while (source.SeekNext())
				{
					int depth = source.Node.Depth - rootDepth;
					Element element = source.Element.Clone();
					ElementIterator inserted;
					if (depth == 1)
					{
						inserted = previousTop ?? target.Clone();
						inserted.Insert(element, previousTop == null ? relationship : ElementRelationship.Next);
						previousTop = inserted;
					}
					else
					{
						inserted = parents[depth - 1].Clone();
						inserted.Insert(element, ElementRelationship.Children);
					}

					if (parents.Count <= depth)
						parents.Add(null);
					parents[depth] = inserted.Clone();
				}
			}
			finally
			{
				source.ResetScope();
			}
		}

		/// <summary>モデルの要素（本体、部品、記号のブロック）が参照している項目の番号を集めます。</summary>
		/// <returns>使われている番号。</returns>
		public HashSet<uint> GetKeys()
		{
			var keys = new HashSet<uint>();
			var blocks = this.model.ElementBlocks;
			foreach (var block in new[] { blocks.Main, blocks.Part, blocks.Symbol })
			{
				var iterator = new ElementIterator(block);
				while (iterator.SeekNext())
				{
					Element element = iterator.Element;
					if (!(element is ReferenceRootElement) && this.IsReference(element))
						keys.Add(((IReferenceElement)element).Key);
				}
			}
			return keys;
		}

		/// <summary>派生クラスで、要素がこのマップの項目を参照する <see cref="IReferenceElement"/> かどうかを調べます。</summary>
		/// <param name="element">調べる要素。</param>
		protected abstract bool IsReference(Element element);
	}
}
