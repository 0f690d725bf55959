namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Xml;

	/// <summary>
	/// 文書を XML に保存します。内容は <see cref="Serializer"/> が <see cref="Document"/> の要素として作り、
	/// 要素 (<see cref="Element"/>) はファクトリーの名前の XML 要素として保存されます。
	/// </summary>
	public class DocumentStorer
	{
		private readonly DocumentSerializer serializer;
		private XmlDocument document = new XmlDocument();

		/// <summary>指定した内容を保存するように初期化します。</summary>
		public DocumentStorer(DocumentSerializer serializer)
		{
			this.serializer = serializer;
		}

		/// <summary>保存する内容を取得します。</summary>
		public DocumentSerializer Serializer
		{
			get { return this.serializer; }
		}

		/// <summary>保存先の XML の文書を取得します。</summary>
		public XmlDocument Document
		{
			get { return this.document; }
		}

		/// <summary>
		/// 内容を新しい XML の文書に作り、その根の要素を書き出します。文書の宣言は呼び出し側が書きます。
		/// </summary>
		public void Save(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			this.document = new XmlDocument();
			XmlElement root = this.document.CreateElement(this.serializer.RootName);
			this.document.AppendChild(root);
			this.serializer.Store(this, root);
			root.WriteTo(writer);
		}

		/// <summary>
		/// 要素を、ファクトリーの名前の XML 要素として親の XML 要素の末尾に保存します。
		/// </summary>
		/// <returns>作った XML 要素。</returns>
		public XmlElement SaveElement(XmlElement parent, Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Factory == null)
				throw new InvalidOperationException("An element without a factory cannot be saved.");
			XmlElement xmlElement = this.document.CreateElement(element.Factory.Name);
			parent.AppendChild(xmlElement);
			element.Save(this, xmlElement);
			return xmlElement;
		}
	}
}
