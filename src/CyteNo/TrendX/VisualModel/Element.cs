namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Xml;
	using CyteNo.TrendX.Collections.Tree;

	/// <summary>
	/// モデルを構成する要素の基底クラスです。要素はファクトリーから生成され、操作
	/// (<see cref="ElementOperation"/>) を受けて計算や変更を行い、XML に自身を保存して読み込みます。
	/// ブロックの木 (<see cref="Tree{T}"/>) の項目で、編集の取り消しでは複製が使われます。
	/// </summary>
	public abstract partial class Element : ITreeItem, IDebuggee
	{
		/// <summary>要素の状態です。</summary>
		public ElementStates States;

		/// <summary>要素の管理情報です。</summary>
		public ElementHeader Header;

		private readonly ElementFactory factory;

		/// <summary>
		/// 指定したファクトリーの要素を初期化します。
		/// </summary>
		protected Element(ElementFactory factory)
		{
			this.factory = factory;
		}

		/// <summary>
		/// 指定したファクトリー、状態と管理情報の要素を初期化します。
		/// </summary>
		protected Element(ElementFactory factory, ElementStates states, ElementHeader header)
			: this(factory)
		{
			this.States = states;
			this.Header = header;
		}

		/// <summary>この要素を生成したファクトリーを取得します。</summary>
		public ElementFactory Factory
		{
			get { return this.factory; }
		}

		/// <summary>この要素の複製を作成します。複製は描画のための資源を、元の要素から受け取ります。</summary>
		public Element Clone()
		{
			Element clone = this.CloneCore();
			clone.CloneResource(this);
			return clone;
		}

		/// <summary>
		/// 派生クラスで、複製の元の要素から描画のための資源 (文字列の形など) を受け取ります。既定では何もしません。
		/// </summary>
		protected virtual void CloneResource(Element source)
		{
		}

		/// <summary>派生クラスで、この要素の複製を作成します。</summary>
		protected abstract Element CloneCore();

		/// <summary>
		/// 操作をこの要素に適用します。操作の実行時の型に合う OperateCore の多重定義に渡されます。
		/// </summary>
		/// <returns>要素が操作を受け付けたとき true。</returns>
		public bool Operate(ElementOperation operation, OperationElementModifier modifier)
		{
			if (operation == null)
				throw new ArgumentNullException("operation");
			operation.BeginElement();
			return this.OperateCore(operation, modifier);
		}

		/// <summary>
		/// 派生クラスで、操作をその型に合う <c>OperateCore</c> の多重定義に振り分けます。派生クラスが扱わない
		/// 操作は基底クラスに渡され、最後にここへ届きます。
		/// </summary>
		/// <returns>
		/// 要素が操作を受け付けたとき true。ここでは <see cref="ActionElementOperation"/> だけを受け、その動作の答えを返します。
		/// </returns>
		protected virtual bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			var action = operation as ActionElementOperation;
			return action != null && action.Act(this, modifier);
		}

		/// <summary>
		/// 要素が描画のために持つ資源を解放します。既定では何もしません。
		/// </summary>
		/// <param name="context">資源を解放する描画先。null ならすべての描画先。</param>
		/// <param name="completely">要素がもう使われないとき true。</param>
		public virtual void DisposeResource(ResourceDisposeContext context, bool completely)
		{
		}

		void ITreeItem.DisposeResource(bool completely)
		{
			this.DisposeResource(null, completely);
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>要素の内容を XML 要素に保存します。</summary>
		public void Save(DocumentStorer storer, XmlElement element)
		{
			this.SaveCore(storer, element);
		}

		/// <summary>要素の内容を XML 要素から読み込みます。</summary>
		public void Load(DocumentLoader loader, XmlElement element)
		{
			this.LoadCore(loader, element);
		}

		/// <summary>
		/// 管理情報を属性として保存します。既定値の属性は書きません。
		/// </summary>
		protected virtual void SaveCore(DocumentStorer storer, XmlElement element)
		{
			if (this.Header.Layer != 0)
				element.SetAttribute("layer", this.Header.Layer.ToString());
			if (this.Header.UserLayer0 != 0)
				element.SetAttribute("userLayer0", this.Header.UserLayer0.ToString());
			if (this.Header.UserLayer1 != 0)
				element.SetAttribute("userLayer1", this.Header.UserLayer1.ToString());
		}

		/// <summary>
		/// 管理情報を属性から読み込みます。属性のない値は 0 になります。
		/// </summary>
		protected virtual void LoadCore(DocumentLoader loader, XmlElement element)
		{
			this.Header.Layer = this.Header.UserLayer0 = this.Header.UserLayer1 = 0;
			object layerName = loader.GetAtomizedName("layer");
			object userLayer0Name = loader.GetAtomizedName("userLayer0");
			object userLayer1Name = loader.GetAtomizedName("userLayer1");
			foreach (XmlAttribute attribute in element.Attributes) {
				object name = attribute.Name;
				uint value;
				if (!uint.TryParse(attribute.Value, out value))
					continue;
				if (object.ReferenceEquals(name, layerName))
					this.Header.Layer = value;
				else if (object.ReferenceEquals(name, userLayer0Name))
					this.Header.UserLayer0 = value;
				else if (object.ReferenceEquals(name, userLayer1Name))
					this.Header.UserLayer1 = value;
			}
		}

		/// <summary>
		/// デバッグ用の文書に要素の内容を書き出します。既定では型と管理情報を書きます。
		/// </summary>
		public virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("type", this.GetType().FullName);
			documentator.AddParagraph("header", this.Header.Layer, this.Header.UserLayer0, this.Header.UserLayer1);
			documentator.AddParagraph("states", this.States);
		}

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			documentator.BeginSection(this.factory != null ? this.factory.Name : this.GetType().Name);
			this.OutputDebugDocument(documentator);
			documentator.EndSection();
		}
	}
}
