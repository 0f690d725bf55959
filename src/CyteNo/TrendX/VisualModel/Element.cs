namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Xml;

	/// <summary>
	/// モデルを構成する要素の基底クラスです。要素はファクトリーから生成され、操作
	/// (<see cref="ElementOperation"/>) を受けて計算や変更を行い、XML に自身を保存して読み込みます。
	/// </summary>
	public abstract class Element : IDebuggee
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

		/// <summary>この要素の複製を作成します。</summary>
		public Element Clone()
		{
			return this.CloneCore();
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
			return this.OperateCore(operation, modifier);
		}

		/// <summary>
		/// 操作を要素の型に合う <c>OperateCore</c> の多重定義に渡します。派生クラスが自身で振り分けない
		/// 操作は、クラス階層をたどって操作の型に最も近い引数型を持つ多重定義に渡されます。
		/// </summary>
		/// <returns>該当する多重定義がなければ false。</returns>
		protected virtual bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			MethodInfo method = FindOperateCore(this.GetType(), operation.GetType());
			if (method == null)
				return false;
			try {
				return (bool)method.Invoke(this, new object[] { operation, modifier });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		private static readonly Dictionary<KeyValuePair<Type, Type>, MethodInfo> operateCoreCache =
			new Dictionary<KeyValuePair<Type, Type>, MethodInfo>();

		/// <summary>
		/// 要素の型から基底の型へたどり、操作の型を受け取る <c>bool OperateCore(操作, OperationElementModifier)</c>
		/// のうち引数型が操作の型に最も近いものを探します。<see cref="ElementOperation"/> 自体を受け取るもの
		/// (振り分けの入口) は対象にしません。
		/// </summary>
		private static MethodInfo FindOperateCore(Type elementType, Type operationType)
		{
			var key = new KeyValuePair<Type, Type>(elementType, operationType);
			lock (operateCoreCache) {
				MethodInfo found;
				if (operateCoreCache.TryGetValue(key, out found))
					return found;
				int bestDistance = int.MaxValue;
				for (Type type = elementType; type != null && type != typeof(object); type = type.BaseType) {
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (method.Name != "OperateCore" || method.ReturnType != typeof(bool))
							continue;
						ParameterInfo[] parameters = method.GetParameters();
						if (parameters.Length != 2 || parameters[1].ParameterType != typeof(OperationElementModifier))
							continue;
						Type parameterType = parameters[0].ParameterType;
						if (parameterType == typeof(ElementOperation) || !parameterType.IsAssignableFrom(operationType))
							continue;
						int distance = 0;
						for (Type t = operationType; t != parameterType; t = t.BaseType)
							distance++;
						if (distance < bestDistance) {
							bestDistance = distance;
							found = method;
						}
					}
					if (found != null && bestDistance == 0)
						break;
				}
				operateCoreCache[key] = found;
				return found;
			}
		}

		/// <summary>
		/// 要素を描画コンテキストに描きます。既定では何も描きません。
		/// </summary>
		public virtual void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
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
