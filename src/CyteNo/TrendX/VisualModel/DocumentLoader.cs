namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Xml;

	/// <summary>
	/// XML の文書を読み込みます。内容は <see cref="Serializer"/> が読み、要素 (<see cref="Element"/>) は
	/// XML 要素の名前からファクトリーを引いて生成されます。名前は <see cref="GetAtomizedName"/> で
	/// 文書の名前表の文字列にして、参照で比べます。
	/// </summary>
	public class DocumentLoader
	{
		private readonly DocumentSerializer serializer;
		private XmlDocument document = new XmlDocument();

		/// <summary>指定した内容に読み込むように初期化します。</summary>
		public DocumentLoader(DocumentSerializer serializer)
		{
			this.serializer = serializer;
		}

		/// <summary>読み込む内容を取得します。</summary>
		public DocumentSerializer Serializer
		{
			get { return this.serializer; }
		}

		/// <summary>読み込んだ XML の文書を取得します。</summary>
		public XmlDocument Document
		{
			get { return this.document; }
		}

		/// <summary>XML の文書を読み、根の要素から内容を読み込みます。</summary>
		public void Load(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			this.document = new XmlDocument();
			this.document.Load(reader);
			XmlElement root = this.document.DocumentElement;
			if (root == null || root.Name != this.serializer.RootName)
				throw new FormatException("The document is not a " + this.serializer.RootName + " document.");
			this.serializer.Load(this, root);
		}

		/// <summary>
		/// 名前を文書の名前表の文字列にして返します。読み込んだ属性や要素の名前とは参照で比べられます。
		/// </summary>
		public object GetAtomizedName(string name)
		{
			return this.document.NameTable.Add(name);
		}

		/// <summary>
		/// XML 要素の名前からファクトリーを引いて要素を生成し、内容を読み込みます。
		/// </summary>
		/// <returns>名前に合うファクトリーがなければ null。</returns>
		public Element LoadElement(XmlElement xmlElement)
		{
			ElementFactory factory = ElementFactory.FromName(xmlElement.Name);
			if (factory == null)
				return null;
			Element element = factory.CreateElement();
			element.Load(this, xmlElement);
			return element;
		}
	}
}
