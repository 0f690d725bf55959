using System.ComponentModel;
using System.Xml;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドが使う設定（挿入する要素の種類や大きさなど）を表します。設定はコマンドマネージャごとに 1 つずつあり、文書に保存できます。
	/// </summary>
	public abstract class CommandParameter : INotifyPropertyChanged, IDebuggee
	{
		CommandManager manager;

		/// <summary>コマンドマネージャを指定して、新しい設定を初期化します。</summary>
		/// <param name="manager">設定を持つコマンドマネージャ。まだない場合は <see langword="null"/>。</param>
		protected CommandParameter(CommandManager manager)
		{
			this.manager = manager;
		}

		/// <summary>設定を持つコマンドマネージャを取得します。</summary>
		public CommandManager Manager
		{
			get { return this.manager; }
			internal set { this.manager = value; }
		}

		/// <summary>コマンドマネージャのモデルを取得します。マネージャがない場合は <see langword="null"/>。</summary>
		public Model Model
		{
			get { return this.manager != null ? this.manager.Model : null; }
		}

		/// <summary>設定の値が変わったときに発生します。</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>設定の値が変わったことを知らせます。</summary>
		/// <param name="propertyName">変わった値の名前。<see langword="null"/> ならすべての値。</param>
		protected void RaiseChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>設定を、指定された名前の子要素として保存します。</summary>
		/// <param name="storer">文書の保存先。</param>
		/// <param name="parent">子要素を加える要素。</param>
		/// <param name="name">子要素の名前。</param>
		public void Save(DocumentStorer storer, XmlElement parent, string name)
		{
			var element = storer.Document.CreateElement(name);
			parent.AppendChild(element);
			this.SaveCore(storer, element);
		}

		/// <summary>設定を要素から読み込みます。</summary>
		/// <param name="loader">文書の読み込み元。</param>
		/// <param name="element">設定を保存した要素。</param>
		public void Load(DocumentLoader loader, XmlElement element)
		{
			this.LoadCore(loader, element);
			this.RaiseChanged(null);
		}

		/// <summary>派生クラスで、設定を要素の属性として保存します。</summary>
		protected virtual void SaveCore(DocumentStorer storer, XmlElement element)
		{
		}

		/// <summary>派生クラスで、設定を要素の属性から読み込みます。</summary>
		protected virtual void LoadCore(DocumentLoader loader, XmlElement element)
		{
		}

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			this.OutputDebugDocument(documentator);
		}

		/// <summary>派生クラスで、診断用の文書を出力します。</summary>
		protected virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("Type: {0}", this.GetType().Name);
		}
	}
}
