namespace CyteNo.TrendX.VisualModel.Elements.Common
{
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 部品や記号の項目を、その要素とともに一つの文書として保存し、読み込むものの基底クラスです。
	/// 保存する要素は項目の要素の根 (<see cref="ReferenceMap{T}.GetElementsRoot"/>) の子孫で、読み込んだ要素は
	/// 指定したブロックの最上位に置かれます。
	/// </summary>
	/// <typeparam name="T">項目の型。</typeparam>
	public abstract class ReferenceItemSerializer<T> : DocumentSerializer where T : ReferenceItem<T>, ISimpleUndoItem, new()
	{
		private readonly ElementIterator elementsRoot;
		private readonly ElementBlock block;

		/// <summary>項目の要素の根にある走査を指定して、保存するように初期化します。</summary>
		protected ReferenceItemSerializer(ElementIterator elementsRoot)
		{
			this.elementsRoot = elementsRoot;
		}

		/// <summary>読み込んだ要素を置くブロックを指定して、読み込むように初期化します。</summary>
		protected ReferenceItemSerializer(ElementBlock block)
		{
			this.block = block;
		}

		/// <summary>保存する、または読み込んだ項目を取得または設定します。</summary>
		protected T Item { get; set; }

		protected internal override void Store(DocumentStorer storer, XmlElement root)
		{
			if (this.Item != null)
				this.Item.Store(root);
			if (this.elementsRoot == null)
				return;
			ElementIterator iterator = this.elementsRoot.Clone();
			iterator.SetScope();
			try {
				ModelSerializer.StoreElements(storer, root, iterator, this.elementsRoot.Depth);
			} finally {
				iterator.ResetScope();
			}
		}

		protected internal override void Load(DocumentLoader loader, XmlElement root)
		{
			var item = new T();
			item.Load(root);
			this.Item = item;
			if (this.block != null)
				ModelSerializer.LoadChildren(loader, root, new ElementIterator(this.block));
		}

		/// <summary>
		/// 読み込んだ要素を、ブロックのモデルの設定に合わせます。モデルにないレイヤー、ユーザー レイヤーの要素は
		/// 番号 0 のレイヤーに移します。
		/// </summary>
		public void Regulate()
		{
			Model model = this.block.Model;
			var iterator = new ElementIterator(this.block);
			while (iterator.SeekNext()) {
				Element element = iterator.Element;
				if (!model.LayerMap.ContainsKey(element.Header.Layer))
					element.Header.Layer = 0;
				if (!model.UserLayer0Map.ContainsKey(element.Header.UserLayer0))
					element.Header.UserLayer0 = 0;
				if (!model.UserLayer1Map.ContainsKey(element.Header.UserLayer1))
					element.Header.UserLayer1 = 0;
			}
		}
	}
}
