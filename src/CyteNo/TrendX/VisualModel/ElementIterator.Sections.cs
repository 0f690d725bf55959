namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Collections.Tree;

	/// <summary>
	/// セクションと図形に関わる走査です。図形は <see cref="IFigureElement"/> を実装する要素で、その子孫が
	/// 図形に属します。ブロックの要素はすべて、走査の <see cref="Section"/> (ないときはモデルの根のセクション)
	/// に属します。
	/// </summary>
	public partial class ElementIterator
	{
		/// <summary>
		/// 走査するセクションを取得または設定します。要素の修正のワールドへの行列は、このセクションの座標系から
		/// 始まります。
		/// </summary>
		public Section Section { get; set; }

		private OperationElementModifier GetSectionModifier()
		{
			Section section = this.Section;
			if (section == null || section.CoordinateSystem.Matrix.LocalToWorld == Math.Geometry3D.CoordinateSystem3D.Identity.Matrix.LocalToWorld)
				return OperationElementModifier.Current;
			return new OperationElementModifier(section.CoordinateSystem.Matrix, null, false);
		}

		/// <summary>走査をセクションの先頭 (要素を最上位に挿入する位置、範囲の根) に戻します。</summary>
		public void SeekSectionTop()
		{
			this.Seek(this.scopeNode);
		}

		/// <summary>走査の位置のセクションの番号を返します。</summary>
		/// <param name="relationship">
		/// 番号を求める位置 (範囲の根か現在の位置)。ブロックの要素はみな同じセクションに属するので、どちらも同じ番号です。
		/// </param>
		public uint GetSectionKey(ElementRelationship relationship)
		{
			if (this.Section != null && this.Section.Map != null)
				return this.Section.Key;
			Model model = this.Model;
			return model != null ? model.RootSectionKey : 0;
		}

		/// <summary>
		/// 現在の要素の属する (最も内側の) 図形の要素に進みます。図形に属さなければセクションの先頭に進みます。
		/// </summary>
		public void SeekFigureTop()
		{
			for (TreeItemNode<Element> n = this.Node.Parent; n != null && n.Depth != 0 && n != this.scopeNode; n = n.Parent) {
				if (n.Item is IFigureElement) {
					this.Seek(n);
					return;
				}
			}
			this.SeekSectionTop();
		}

		/// <summary>現在の要素か、その属する (最も内側の) 図形の番号を返します。図形に属さなければ null。</summary>
		public uint? GetFigureKey()
		{
			for (TreeItemNode<Element> n = this.Node; n != null && n.Depth != 0; n = n.Parent) {
				var figure = n.Item as IFigureElement;
				if (figure != null)
					return figure.Key;
			}
			return null;
		}

		/// <summary>
		/// 範囲の中から、指定した番号の図形の要素を探して進みます。挿入した要素はその図形に属します。
		/// </summary>
		/// <returns>図形の要素があれば true。なければ走査は動きません。</returns>
		public bool SeekFigure(uint figureKey)
		{
			TreeItemNode<Element> start = this.Node;
			ElementIteratorFilter filter = this.Filter;
			this.Filter = ElementIteratorFilter.IFigureElement;
			this.Seek(this.scopeNode);
			try {
				while (this.SeekNext()) {
					if (((IFigureElement)this.Element).Key == figureKey)
						return true;
				}
				this.Seek(start);
				return false;
			} finally {
				this.Filter = filter;
			}
		}
	}
}
