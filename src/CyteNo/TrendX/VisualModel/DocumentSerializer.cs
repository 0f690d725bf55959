namespace CyteNo.TrendX.VisualModel
{
	using System.Xml;

	/// <summary>
	/// 文書の内容 (モデル、部品、記号、マテリアルなど) を XML の文書の根の要素に保存し、読み込むものの
	/// 基底クラスです。<see cref="DocumentStorer"/> と <see cref="DocumentLoader"/> がこれを呼びます。
	/// </summary>
	public abstract class DocumentSerializer
	{
		/// <summary>文書の根の要素の名前を取得します。</summary>
		public abstract string RootName { get; }

		/// <summary>内容を根の要素に保存します。</summary>
		protected internal abstract void Store(DocumentStorer storer, XmlElement root);

		/// <summary>内容を根の要素から読み込みます。</summary>
		protected internal abstract void Load(DocumentLoader loader, XmlElement root);
	}
}
