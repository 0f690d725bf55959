namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// モデルに機能 (二次元、三次元の設定など) を加える拡張の基底クラスです。拡張はモデルの文書に
	/// 自身の XML 要素として保存され、変更は元に戻す記録に残ります。
	/// </summary>
	public abstract class ModelExtensionBase : ISimpleUndoItem, IDebuggee
	{
		private readonly SimpleUndoEngine undoEngine = new SimpleUndoEngine();

		/// <summary>拡張の加えられたモデルを取得します。加えられていなければ null。</summary>
		public Model Model { get; internal set; }

		/// <summary>
		/// 拡張とその設定の変更を記録する元に戻すエンジンを取得します。拡張をモデルに加えると、モデルの元に戻す
		/// 管理に加わります。
		/// </summary>
		public SimpleUndoEngine UndoEngine
		{
			get { return this.undoEngine; }
		}

		/// <summary>文書の中で拡張を表す XML 要素の名前を取得します。既定では型の名前です。</summary>
		public virtual string Name
		{
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// 値を変える前に呼びます。モデルが編集を記録していれば、元に戻すために今の値が記録されます。
		/// </summary>
		/// <param name="id">変える値の部分を表す識別子。全体なら null。</param>
		protected void BeginChange(object id)
		{
			this.undoEngine.RecordItem(this, id);
		}

		/// <summary>値を変えた後に呼びます。</summary>
		protected void EndChange()
		{
		}

		/// <summary>拡張の内容を XML 要素に保存します。</summary>
		public void Save(DocumentStorer storer, XmlElement element)
		{
			this.SaveCore(storer, element);
		}

		/// <summary>拡張の内容を XML 要素から読み込みます。</summary>
		public void Load(DocumentLoader loader, XmlElement element)
		{
			this.LoadCore(loader, element);
		}

		/// <summary>派生クラスで、内容を XML 要素に保存します。</summary>
		protected virtual void SaveCore(DocumentStorer storer, XmlElement element)
		{
		}

		/// <summary>派生クラスで、内容を XML 要素から読み込みます。</summary>
		protected virtual void LoadCore(DocumentLoader loader, XmlElement element)
		{
		}

		/// <summary>派生クラスで、デバッグ用の文書に内容を書き出します。</summary>
		protected virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
		}

		/// <summary>派生クラスで、元に戻すために今の値を記録します。</summary>
		protected virtual bool Backup(object id, bool reserved, List<object> data)
		{
			return false;
		}

		/// <summary>派生クラスで、記録した値に戻します。</summary>
		protected virtual bool Restore(object id, bool reserved, object[] data, ref int index)
		{
			return false;
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			return this.Backup(id, reserved, data);
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			return this.Restore(id, reserved, data, ref index);
		}

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			documentator.BeginSection(this.Name);
			this.OutputDebugDocument(documentator);
			documentator.EndSection();
		}
	}
}
