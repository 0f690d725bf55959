namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 要素のブロックの木を、親、子の順 (深さ優先) に走査します。<see cref="Filter"/> に合わない要素は
	/// 飛ばしますが、その子孫は訪れます。走査は最初の <see cref="SeekNext"/> で最初の要素に進みます。
	/// </summary>
	public class ElementIterator
	{
		private readonly ElementBlock block;
		private ElementNode node;
		private bool started;

		/// <summary>ブロックの先頭の前に置かれた走査を初期化します。</summary>
		public ElementIterator(ElementBlock block)
		{
			if (block == null)
				throw new ArgumentNullException("block");
			this.block = block;
			this.OperationUnit = ElementOperationUnit.Element;
		}

		/// <summary>走査するブロックを取得します。</summary>
		public ElementBlock Block
		{
			get { return this.block; }
		}

		/// <summary>ブロックの属するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.block.Model; }
		}

		/// <summary>訪れる要素の条件を取得または設定します。</summary>
		public ElementIteratorFilter Filter { get; set; }

		/// <summary>操作を適用する単位を取得または設定します。</summary>
		public ElementOperationUnit OperationUnit { get; set; }

		/// <summary>操作の対象のセクションを取得または設定します。</summary>
		public Section Section { get; set; }

		/// <summary>現在の節を取得します。走査の前と後では null。</summary>
		public ElementNode Node
		{
			get { return this.node; }
		}

		/// <summary>現在の要素を取得します。走査の前と後では null。</summary>
		public Element Element
		{
			get { return this.node != null ? this.node.Element : null; }
		}

		/// <summary>現在の要素の深さ (最上位で 0) を取得します。</summary>
		public int Depth
		{
			get
			{
				int depth = -1;
				for (ElementNode n = this.node; n != null; n = n.Parent)
					depth++;
				return depth;
			}
		}

		/// <summary>現在の要素が子の要素を持つかどうかを取得します。</summary>
		public bool HasChildren
		{
			get { return this.node != null && this.node.HasChildren; }
		}

		/// <summary>
		/// 現在の要素のレイヤーを取得します。レイヤーを統一する祖先 (<see cref="IUniformElement"/>) があれば、
		/// 最も外側のその祖先のレイヤーです。
		/// </summary>
		public uint ActualLayer
		{
			get { return this.GetActual(ElementUniform.Layer, h => h.Layer); }
		}

		/// <summary>現在の要素のユーザーレイヤー 0 を、統一する祖先を考えて取得します。</summary>
		public uint ActualUserLayer0
		{
			get { return this.GetActual(ElementUniform.UserLayer0, h => h.UserLayer0); }
		}

		/// <summary>現在の要素のユーザーレイヤー 1 を、統一する祖先を考えて取得します。</summary>
		public uint ActualUserLayer1
		{
			get { return this.GetActual(ElementUniform.UserLayer1, h => h.UserLayer1); }
		}

		private uint GetActual(ElementUniform flag, Func<ElementHeader, uint> select)
		{
			if (this.node == null)
				throw new InvalidOperationException("The iterator is not on an element.");
			return GetActual(this.node, flag, select);
		}

		private static uint GetActual(ElementNode node, ElementUniform flag, Func<ElementHeader, uint> select)
		{
			var ancestors = new Stack<ElementNode>();
			for (ElementNode n = node.Parent; n != null; n = n.Parent)
				ancestors.Push(n);
			foreach (ElementNode ancestor in ancestors) {
				var uniform = ancestor.Element as IUniformElement;
				if (uniform != null && (uniform.Uniform & flag) != 0)
					return select(ancestor.Element.Header);
			}
			return select(node.Element.Header);
		}

		/// <summary>
		/// 条件に合う次の要素に進みます。
		/// </summary>
		/// <returns>次の要素があれば true。なければ走査は終わりの位置になり false。</returns>
		public bool SeekNext()
		{
			do {
				this.node = this.NextInOrder(this.node);
				this.started = true;
			} while (this.node != null && !this.Accepts(this.node));
			return this.node != null;
		}

		/// <summary>走査をブロックの先頭の前に戻します。</summary>
		public void Reset()
		{
			this.node = null;
			this.started = false;
		}

		private ElementNode NextInOrder(ElementNode current)
		{
			if (current == null)
				return this.started ? null : FirstOf(this.block.RootList);
			if (current.HasChildren)
				return current.ChildList[0];
			for (ElementNode n = current; n != null; n = n.Parent) {
				List<ElementNode> siblings = this.SiblingsOf(n);
				int index = siblings.IndexOf(n);
				if (index + 1 < siblings.Count)
					return siblings[index + 1];
			}
			return null;
		}

		private static ElementNode FirstOf(List<ElementNode> nodes)
		{
			return nodes.Count != 0 ? nodes[0] : null;
		}

		private List<ElementNode> SiblingsOf(ElementNode n)
		{
			return n.Parent != null ? n.Parent.ChildList : this.block.RootList;
		}

		private bool Accepts(ElementNode n)
		{
			ElementIteratorFilter filter = this.Filter;
			if (filter == ElementIteratorFilter.None)
				return true;
			Element element = n.Element;
			if ((filter & ElementIteratorFilter.ElementVisible) != 0 && (element.States & ElementStates.Disabled) != 0)
				return false;
			if ((filter & ElementIteratorFilter.Selected) != 0 && (element.States & ElementStates.Selected) == 0)
				return false;
			if ((filter & ElementIteratorFilter.Group) != 0 && !n.HasChildren)
				return false;
			if ((filter & ElementIteratorFilter.IFigureElement) != 0 && !(element is IFigureElement))
				return false;
			if ((filter & ElementIteratorFilter.HasUniformData) != 0 && !(element is IUniformElement))
				return false;
			if ((filter & ElementIteratorFilter.HasLocalPosition) != 0 && !(element is ICoordinateSystemElement))
				return false;
			if ((filter & (ElementIteratorFilter.LayerVisible | ElementIteratorFilter.Editable)) != 0) {
				Model model = this.block.Model;
				LayerItem layer;
				if (model != null && model.LayerMap.TryGetValue(GetActual(n, ElementUniform.Layer, h => h.Layer), out layer)) {
					if ((filter & ElementIteratorFilter.LayerVisible) != 0 && !layer.IsVisible)
						return false;
					if ((filter & ElementIteratorFilter.Editable) != 0 && !layer.IsSearchable)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 現在の要素に操作を適用するための修正を取得します。座標系を持つ祖先
		/// (<see cref="ICoordinateSystemElement"/>) の行列が外側から合成されます。
		/// </summary>
		public OperationElementModifier GetOperationModifier()
		{
			if (this.node == null)
				throw new InvalidOperationException("The iterator is not on an element.");
			return GetModifier(this.node);
		}

		private static OperationElementModifier GetModifier(ElementNode node)
		{
			var ancestors = new Stack<ElementNode>();
			for (ElementNode n = node.Parent; n != null; n = n.Parent)
				ancestors.Push(n);
			OperationElementModifier modifier = OperationElementModifier.Current;
			foreach (ElementNode ancestor in ancestors) {
				var coordinateSystem = ancestor.Element as ICoordinateSystemElement;
				if (coordinateSystem != null)
					modifier = modifier.Combine(coordinateSystem);
			}
			return modifier;
		}

		/// <summary>
		/// 現在の要素に操作を適用します。<see cref="OperationUnit"/> が Block なら子孫にも適用します。
		/// </summary>
		/// <returns>一つ以上の要素が操作を受け付けたとき true。</returns>
		public bool Operate(ElementOperation operation)
		{
			if (this.node == null)
				throw new InvalidOperationException("The iterator is not on an element.");
			OperationElementModifier modifier = GetModifier(this.node);
			if (this.OperationUnit == ElementOperationUnit.Block)
				return OperateBlock(this.node, operation, modifier);
			return this.node.Element.Operate(operation, modifier);
		}

		private static bool OperateBlock(ElementNode n, ElementOperation operation, OperationElementModifier modifier)
		{
			bool operated = n.Element.Operate(operation, modifier);
			var coordinateSystem = n.Element as ICoordinateSystemElement;
			OperationElementModifier childModifier = coordinateSystem != null ? modifier.Combine(coordinateSystem) : modifier;
			foreach (ElementNode child in n.ChildList) {
				if (operation.Aborts)
					break;
				operated |= OperateBlock(child, operation, childModifier);
			}
			return operated;
		}

		/// <summary>
		/// 現在の位置から条件に合う要素を順に調べ、最初に当たった要素で止まります。
		/// </summary>
		/// <returns>当たった要素があれば true で、走査はその要素の位置になります。</returns>
		public bool HitTest(HitTestElementOperation operation)
		{
			while (this.SeekNext()) {
				operation.IsMatched = false;
				this.Operate(operation);
				if (operation.IsMatched)
					return true;
			}
			return false;
		}

		/// <summary>
		/// 要素を現在の要素との関係で指定した位置に挿入し、走査をその要素に進めます。現在の要素がなければ
		/// ブロックの最上位の末尾に挿入します。
		/// </summary>
		public void Insert(Element element, ElementRelationship relationship)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			var inserted = new ElementNode(this.block, element);
			ElementNode current = this.node;
			if (current == null || relationship == ElementRelationship.Root) {
				this.block.RootList.Add(inserted);
			} else if (relationship == ElementRelationship.Children) {
				inserted.Parent = current;
				current.ChildList.Add(inserted);
			} else {
				List<ElementNode> siblings = this.SiblingsOf(current);
				inserted.Parent = current.Parent;
				int index = siblings.IndexOf(current);
				switch (relationship) {
					case ElementRelationship.Next:
						siblings.Insert(index + 1, inserted);
						break;
					case ElementRelationship.Previous:
						siblings.Insert(index, inserted);
						break;
					default:
						siblings.Add(inserted);
						break;
				}
			}
			this.node = inserted;
			this.started = true;
		}

		/// <summary>
		/// 現在の要素をその子孫とともに取り除きます。走査は取り除いた要素の直前の位置になり、
		/// <see cref="SeekNext"/> で取り除いた要素の次に進みます。
		/// </summary>
		/// <returns>取り除いた要素。</returns>
		public Element Remove()
		{
			ElementNode removed = this.node;
			if (removed == null)
				throw new InvalidOperationException("The iterator is not on an element.");
			List<ElementNode> siblings = this.SiblingsOf(removed);
			int index = siblings.IndexOf(removed);
			siblings.RemoveAt(index);
			if (index > 0) {
				ElementNode previous = siblings[index - 1];
				while (previous.HasChildren)
					previous = previous.ChildList[previous.ChildList.Count - 1];
				this.node = previous;
			} else if (removed.Parent != null) {
				this.node = removed.Parent;
			} else {
				this.node = null;
				this.started = false;
			}
			removed.Parent = null;
			return removed.Element;
		}

		/// <summary>同じ位置と設定の走査を作ります。</summary>
		public ElementIterator Clone()
		{
			var clone = (ElementIterator)this.MemberwiseClone();
			return clone;
		}
	}
}
