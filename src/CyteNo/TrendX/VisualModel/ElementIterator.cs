namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Collections.Tree;

	/// <summary>
	/// 要素のブロックの木 (<see cref="Tree{T}"/>) を、親、子の順 (深さ優先) に走査します。走査の始まりと
	/// 終わりの位置は範囲 (スコープ) の根で、最初の <see cref="SeekNext"/> で最初の要素に進みます。
	/// <see cref="Filter"/> に合わない要素と、元に戻すために残された取り除かれた要素は飛ばします。
	/// </summary>
	public partial class ElementIterator : TreeItemIterator<Element>
	{
		private readonly ElementBlock block;
		private TreeItemNode<Element> scopeNode;
		private Stack<TreeItemNode<Element>> scopes = new Stack<TreeItemNode<Element>>();

		/// <summary>ブロックの根に置かれた走査を初期化します。</summary>
		public ElementIterator(ElementBlock block)
			: base(CheckBlock(block).Tree)
		{
			this.block = block;
			this.scopeNode = block.Tree.Root;
			this.OperationUnit = ElementOperationUnit.Element;
		}

		private static ElementBlock CheckBlock(ElementBlock block)
		{
			if (block == null)
				throw new ArgumentNullException("block");
			return block;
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

		/// <summary>操作を適用する単位を取得または設定します。Block なら要素の子孫にも適用します。</summary>
		public ElementOperationUnit OperationUnit { get; set; }

		/// <summary>
		/// 現在の要素を取得または設定します。範囲の根では null。設定すると、その位置の要素が指定した要素に
		/// 置き換わります (<see cref="BeginOperate"/> の後なら、元に戻すと元の要素に戻ります)。
		/// </summary>
		public Element Element
		{
			get { return this.Node.Item; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				this.CurrentNode.Item = value;
				if (this.block.Model != null)
					this.block.Model.NotifyElementsChanged();
			}
		}

		/// <summary>走査が要素の上になく、範囲の根にあるかどうかを取得します。</summary>
		public bool IsRoot
		{
			get { return this.Node.Depth == 0 || this.Node == this.scopeNode; }
		}

		/// <summary>現在の要素が、取り除かれていない子の要素を持つかどうかを取得します。</summary>
		public bool HasChildren
		{
			get { return HasAvailableChild(this.Node); }
		}

		/// <summary>現在の要素が条件 (<see cref="Filter"/>) に合うかどうかを取得します。</summary>
		public bool IsMatched
		{
			get { return this.Node.Depth != 0 && !this.Node.IsRemoved && this.Accepts(this.Node); }
		}

		/// <summary>
		/// 現在の要素のレイヤーを取得します。レイヤーを統一する祖先 (<see cref="IUniformElement"/>) があれば、
		/// 最も外側のその祖先のレイヤーです。
		/// </summary>
		public uint ActualLayer
		{
			get { return GetActual(this.CurrentNode, ElementUniform.Layer, h => h.Layer); }
		}

		/// <summary>現在の要素のユーザーレイヤー 0 を、統一する祖先を考えて取得します。</summary>
		public uint ActualUserLayer0
		{
			get { return GetActual(this.CurrentNode, ElementUniform.UserLayer0, h => h.UserLayer0); }
		}

		/// <summary>現在の要素のユーザーレイヤー 1 を、統一する祖先を考えて取得します。</summary>
		public uint ActualUserLayer1
		{
			get { return GetActual(this.CurrentNode, ElementUniform.UserLayer1, h => h.UserLayer1); }
		}

		private TreeItemNode<Element> CurrentNode
		{
			get
			{
				if (this.Node.Item == null)
					throw new InvalidOperationException("The iterator is not on an element.");
				return this.Node;
			}
		}

		private static uint GetActual(TreeItemNode<Element> node, ElementUniform flag, Func<ElementHeader, uint> select)
		{
			var ancestors = new Stack<TreeItemNode<Element>>();
			for (TreeItemNode<Element> n = node.Parent; n != null && n.Depth != 0; n = n.Parent)
				ancestors.Push(n);
			foreach (TreeItemNode<Element> ancestor in ancestors) {
				var uniform = ancestor.Item as IUniformElement;
				if (uniform != null && (uniform.Uniform & flag) != 0)
					return select(ancestor.Item.Header);
			}
			return select(node.Item.Header);
		}

		/// <summary>
		/// 条件に合う次の要素に進みます。
		/// </summary>
		/// <returns>次の要素があれば true。なければ走査は範囲の根に戻り false。</returns>
		public new bool SeekNext()
		{
			if ((this.Filter & ByPartOnly) != 0 && this.Node.Depth != 0 && this.Node != this.scopeNode && !this.Node.IsRemoved && this.Accepts(this.Node))
				this.SeekLastDescendant();
			while (base.SeekNext()) {
				if (!this.Node.IsRemoved && this.Accepts(this.Node) && !this.IsOutOfGeometryQuery(this.Node))
					return true;
			}
			return false;
		}

		private bool IsOutOfGeometryQuery(TreeItemNode<Element> node)
		{
			Model model = this.block.Model;
			return model != null && model.IsOutOfGeometryQuery(this.block, this.Section, node);
		}

		private const ElementIteratorFilter ByPartOnly = ElementIteratorFilter.ByPart & ~ElementIteratorFilter.Tracked;

		/// <summary>走査を範囲の根に戻します。</summary>
		public void Reset()
		{
			this.Seek(this.scopeNode);
		}

		/// <summary>現在の要素の親に進みます。</summary>
		/// <returns>親が範囲の中の要素なら true。</returns>
		public bool SeekParent()
		{
			TreeItemNode<Element> parent = this.Node.Parent;
			if (parent == null || this.Node == this.scopeNode)
				return false;
			this.Seek(parent);
			return parent.Depth != 0 && parent != this.scopeNode;
		}

		/// <summary>
		/// 現在の要素の最後の子孫に進みます。続く <see cref="SeekNext"/> は現在の要素の子孫を飛ばします。
		/// </summary>
		public void SeekLastDescendant()
		{
			TreeItemNode<Element> node = this.Node;
			if (node.Depth == 0)
				return;
			TreeItemNode<Element> last = node;
			while (last.Next.Depth > node.Depth)
				last = last.Next;
			this.Seek(last);
		}

		/// <summary>現在の位置を走査の範囲 (スコープ) にします。走査は範囲の中の要素だけを訪れます。</summary>
		public new void SetScope()
		{
			base.SetScope();
			this.scopeNode = this.Node;
		}

		/// <summary>走査の範囲をブロック全体に戻します。</summary>
		public new void ResetScope()
		{
			base.ResetScope();
			this.scopeNode = this.Tree.Root;
		}

		/// <summary>
		/// 今の範囲を覚えて、現在の位置を走査の範囲にします。
		/// </summary>
		/// <returns><see cref="PopScope"/> に渡す、覚えた範囲の深さ。</returns>
		public int PushScope()
		{
			int depth = this.scopes.Count;
			this.scopes.Push(this.scopeNode);
			this.SetScope();
			return depth;
		}

		/// <summary>
		/// <see cref="PushScope"/> の前の範囲に戻し、走査をその時の位置 (範囲にした要素) に戻します。
		/// </summary>
		/// <param name="depth"><see cref="PushScope"/> が返した深さ。</param>
		public void PopScope(int depth)
		{
			if (depth < 0 || depth >= this.scopes.Count)
				throw new ArgumentOutOfRangeException("depth");
			TreeItemNode<Element> position = this.scopeNode;
			TreeItemNode<Element> scope = null;
			while (this.scopes.Count > depth)
				scope = this.scopes.Pop();
			this.Seek(scope);
			base.SetScope();
			this.scopeNode = scope;
			this.Seek(position);
		}

		/// <summary>現在の要素が、指定した走査の要素の祖先かどうかを返します。</summary>
		public bool IsAncestorOf(ElementIterator iterator)
		{
			if (iterator == null)
				throw new ArgumentNullException("iterator");
			for (TreeItemNode<Element> n = iterator.Node.Parent; n != null; n = n.Parent) {
				if (n == this.Node)
					return this.Node.Depth != 0;
			}
			return false;
		}

		/// <summary>現在の要素が、指定した走査の要素の子孫かどうかを返します。</summary>
		public bool IsDescendantOf(ElementIterator iterator)
		{
			if (iterator == null)
				throw new ArgumentNullException("iterator");
			return iterator.IsAncestorOf(this);
		}

		/// <summary>同じ節にある走査か、その節かどうかを返します。</summary>
		public override bool Equals(object obj)
		{
			var node = obj as TreeItemNode<Element>;
			if (node != null)
				return this.Node == node;
			var iterator = obj as ElementIterator;
			return iterator != null && iterator.Node == this.Node;
		}

		/// <summary>現在の節のハッシュ値を返します。</summary>
		public override int GetHashCode()
		{
			return this.Node.GetHashCode();
		}

		/// <summary>同じ位置、範囲と設定の走査を作ります。</summary>
		public new ElementIterator Clone()
		{
			var clone = (ElementIterator)base.Clone();
			clone.scopes = new Stack<TreeItemNode<Element>>(Enumerable.Reverse(this.scopes.ToArray()));
			return clone;
		}

		private bool Accepts(TreeItemNode<Element> node)
		{
			ElementIteratorFilter filter = this.Filter;
			Element element = node.Item;
			if (filter == ElementIteratorFilter.None)
				return true;
			if ((filter & ElementIteratorFilter.ElementVisible) != 0 && (element.States & ElementStates.Disabled) != 0)
				return false;
			if ((filter & ElementIteratorFilter.Selected) != 0 && (element.States & ElementStates.Selected) == 0)
				return false;
			if ((filter & ElementIteratorFilter.Tracked) != 0 && !IsTracked(node))
				return false;
			if ((filter & ElementIteratorFilter.Editable) != 0 && (element.States & ElementStates.Locked) != 0)
				return false;
			if ((filter & ElementIteratorFilter.Group) != 0 && !HasAvailableChild(node))
				return false;
			if ((filter & ElementIteratorFilter.IFigureElement) != 0 && !(element is IFigureElement))
				return false;
			if ((filter & ElementIteratorFilter.HasUniformData) != 0 && !(element is IUniformElement))
				return false;
			if ((filter & ElementIteratorFilter.HasLocalPosition) != 0 && !(element is ICoordinateSystemElement))
				return false;
			if ((filter & (ElementIteratorFilter.LayerVisible | ElementIteratorFilter.Editable)) != 0) {
				Model model = this.block.Model;
				if (model != null && !model.AcceptsLayer(GetActual(node, ElementUniform.Layer, h => h.Layer), filter))
					return false;
			}
			return true;
		}

		private static bool IsTracked(TreeItemNode<Element> node)
		{
			if ((node.Item.States & ElementStates.Selected) == 0)
				return false;
			for (TreeItemNode<Element> n = node.Parent; n != null && n.Depth != 0; n = n.Parent) {
				if ((n.Item.States & ElementStates.Selected) != 0)
					return false;
			}
			return true;
		}

		private static TreeItemNode<Element> FirstChildNode(TreeItemNode<Element> node)
		{
			TreeItemNode<Element> next = node.Next;
			return next.Depth == node.Depth + 1 ? next : null;
		}

		private static bool HasAvailableChild(TreeItemNode<Element> node)
		{
			for (TreeItemNode<Element> child = FirstChildNode(node); child != null; child = child.NextSibling) {
				if (!child.IsRemoved)
					return true;
			}
			return false;
		}

		/// <summary>
		/// 現在の要素に操作を適用するための修正を取得します。<see cref="Section"/> の座標系 (セクションから
		/// ワールドへ) に、座標系を持つ祖先 (<see cref="ICoordinateSystemElement"/>) の行列が外側から合成されます。
		/// </summary>
		public OperationElementModifier GetOperationModifier()
		{
			return GetModifier(this.CurrentNode);
		}

		private OperationElementModifier GetModifier(TreeItemNode<Element> node)
		{
			var ancestors = new Stack<TreeItemNode<Element>>();
			for (TreeItemNode<Element> n = node.Parent; n != null && n.Depth != 0; n = n.Parent)
				ancestors.Push(n);
			OperationElementModifier modifier = this.GetSectionModifier();
			foreach (TreeItemNode<Element> ancestor in ancestors)
				modifier = Enter(modifier, ancestor.Item);
			return modifier;
		}

		// 子の要素の修正: 座標系を持つ要素の行列を合成し、図形の要素ならその番号を持たせます。
		private static OperationElementModifier Enter(OperationElementModifier modifier, Element element)
		{
			var coordinateSystem = element as ICoordinateSystemElement;
			if (coordinateSystem != null)
				modifier = modifier.Combine(coordinateSystem);
			var figure = element as IFigureElement;
			return figure != null ? modifier.WithFigure(figure.Key) : modifier;
		}

		/// <summary>
		/// 操作を適用します。走査が要素の上にあればその要素に (<see cref="OperationUnit"/> が Block なら
		/// 子孫にも)、範囲の根にあれば範囲の中で条件に合うすべての要素に適用します。データを書き換える操作
		/// (<see cref="ElementOperation.OperatesDatum"/>) では、要素ごとに元に戻すための記録を取ります。
		/// </summary>
		/// <returns>一つ以上の要素が操作を受け付けたとき true。</returns>
		public bool Operate(ElementOperation operation)
		{
			if (operation == null)
				throw new ArgumentNullException("operation");
			if (!this.IsRoot)
				return this.OperateNode(this.Node, operation, GetModifier(this.Node), this.OperationUnit == ElementOperationUnit.Block);
			ElementIterator walker = this.Clone();
			bool operated = false;
			while (!operation.Aborts && walker.SeekNext()) {
				operation.SkipsChildren = false;
				if (walker.OperateNode(walker.Node, operation, GetModifier(walker.Node), this.OperationUnit == ElementOperationUnit.Block))
					operated = true;
				if (operation.SkipsChildren)
					walker.SeekLastDescendant();
			}
			return operated;
		}

		private bool OperateNode(TreeItemNode<Element> node, ElementOperation operation, OperationElementModifier modifier, bool descends)
		{
			if (operation.OperatesDatum)
				this.Tree.RecordOperation(TreeUndoEvent.Replaced, node);
			operation.SkipsChildren = false;
			bool operated = node.Item.Operate(operation, modifier);
			Element converted = operation.ConvertedElement;
			operation.ConvertedElement = null;
			if (converted != null)
				node.Item = converted;
			if (operation.OperatesDatum && operated && this.block.Model != null)
				this.block.Model.NotifyElementsChanged();
			if (!descends || operation.SkipsChildren)
				return operated;
			OperationElementModifier childModifier = Enter(modifier, node.Item);
			for (TreeItemNode<Element> child = FirstChildNode(node); child != null && !operation.Aborts; child = child.NextSibling) {
				if (!child.IsRemoved)
					operated |= this.OperateNode(child, operation, childModifier, true);
			}
			return operated;
		}

		/// <summary>
		/// 現在の要素を書き換える前に呼びます。書き換えの前の要素が元に戻すために記録されます。
		/// </summary>
		public void BeginOperate()
		{
			this.Tree.RecordOperation(TreeUndoEvent.Replaced, this.CurrentNode);
		}

		/// <summary>
		/// 現在の要素の書き換えを終えます。
		/// </summary>
		/// <param name="changed">要素が変わったとき true。ブロックの監視者に変更が伝えられます。</param>
		public void EndOperate(bool changed)
		{
			if (changed)
				this.Tree.NotifyWatchers();
		}

		/// <summary>現在の要素を選択し、または選択を外します。</summary>
		public void Select(bool selects)
		{
			Element element = this.CurrentNode.Item;
			ElementStates states = selects ? element.States | ElementStates.Selected : element.States & ~ElementStates.Selected;
			if (states == element.States)
				return;
			element.States = states;
			if (this.block.Model != null)
				this.block.Model.NotifySelectionChanged();
		}

		/// <summary>
		/// 要素を現在の位置との関係で指定した位置に挿入し、走査をその要素に進めます。範囲の根にあるときは、
		/// 範囲の最初 (Previous) か最後 (そのほか) の子として挿入します。
		/// </summary>
		public void Insert(Element element, ElementRelationship relationship)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			base.Insert(element, this.ToTreeRelationship(relationship));
		}

		private TreeItemRelationship ToTreeRelationship(ElementRelationship relationship)
		{
			if (relationship == ElementRelationship.Root) {
				this.Seek(this.scopeNode);
				return TreeItemRelationship.LastChild;
			}
			if (this.IsRoot)
				return relationship == ElementRelationship.Previous ? TreeItemRelationship.FirstChild : TreeItemRelationship.LastChild;
			switch (relationship) {
				case ElementRelationship.Next:
					return TreeItemRelationship.NextSibling;
				case ElementRelationship.Previous:
					return TreeItemRelationship.PreviousSibling;
				case ElementRelationship.Sibling:
					while (this.Node.NextSibling != null)
						this.Seek(this.Node.NextSibling);
					return TreeItemRelationship.NextSibling;
				default:
					return TreeItemRelationship.LastChild;
			}
		}

		/// <summary>
		/// 現在の要素をその子孫とともに取り除きます。走査は取り除いた要素の直前の位置になり、
		/// <see cref="SeekNext"/> で取り除いた要素の次に進みます。
		/// </summary>
		/// <returns>取り除いた要素。</returns>
		public new Element Remove()
		{
			Element element = this.CurrentNode.Item;
			base.Remove();
			return element;
		}

		/// <summary>現在の要素の子孫をすべて取り除きます。走査は現在の要素に残ります。</summary>
		public void RemoveChildren()
		{
			TreeItemNode<Element> node = this.CurrentNode;
			var children = new List<TreeItemNode<Element>>();
			for (TreeItemNode<Element> child = FirstChildNode(node); child != null; child = child.NextSibling) {
				if (!child.IsRemoved)
					children.Add(child);
			}
			foreach (TreeItemNode<Element> child in children) {
				this.Seek(child);
				base.Remove();
			}
			this.Seek(node);
		}

		/// <summary>
		/// 指定した走査の要素を、その子孫とともにこの走査の位置との関係で指定した位置に移します。指定した
		/// 走査は移した要素の直前の位置になり、この走査は移した要素に進みます。
		/// </summary>
		/// <returns>移した要素の節。</returns>
		public TreeItemNode<Element> Move(ElementIterator source, ElementRelationship relationship)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			Element element = source.CurrentNode.Item;
			var subtree = new List<KeyValuePair<int, Element>>();
			TreeItemNode<Element> top = source.Node;
			for (TreeItemNode<Element> n = top; n == top || n.Depth > top.Depth; n = n.Next) {
				if (!n.IsRemoved)
					subtree.Add(new KeyValuePair<int, Element>(n.Depth - top.Depth, n.Item));
			}
			source.Remove();
			this.Insert(element, relationship);
			TreeItemNode<Element> moved = this.Node;
			var parents = new Stack<TreeItemNode<Element>>();
			parents.Push(moved);
			for (int i = 1; i < subtree.Count; i++) {
				while (parents.Count > subtree[i].Key)
					parents.Pop();
				this.Seek(parents.Peek());
				base.Insert(subtree[i].Value, TreeItemRelationship.LastChild);
				parents.Push(this.Node);
			}
			this.Seek(moved);
			return moved;
		}
	}
}
