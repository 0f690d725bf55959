namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 文書のモデルです。要素のブロック、レイヤーの設定と拡張を持ち、編集は元に戻す記録に残ります。
	/// </summary>
	public class Model
	{
		private readonly ElementBlockCollection elementBlocks;
		private readonly List<ModelExtensionBase> extensions = new List<ModelExtensionBase>();
		private readonly UndoManager undoManager = new UndoManager();
		private readonly SimpleUndoEngine undoEngine = new SimpleUndoEngine();

		/// <summary>空のモデルを初期化します。</summary>
		public Model()
		{
			this.elementBlocks = new ElementBlockCollection(this);
			this.ApplicationInformation = new ApplicationInformation();
			this.LayerMap = new LayerMap(this.undoEngine);
			this.UserLayer0Map = new LayerMap(this.undoEngine);
			this.UserLayer1Map = new LayerMap(this.undoEngine);
			this.undoManager.AddEngine(this.undoEngine);
		}

		/// <summary>文書を作るアプリケーションと文書の形式を取得します。</summary>
		public ApplicationInformation ApplicationInformation { get; private set; }

		/// <summary>要素のブロックを取得します。</summary>
		public ElementBlockCollection ElementBlocks
		{
			get { return this.elementBlocks; }
		}

		/// <summary>レイヤーの設定を取得します。</summary>
		public LayerMap LayerMap { get; private set; }

		/// <summary>ユーザーレイヤー 0 の設定を取得します。</summary>
		public LayerMap UserLayer0Map { get; private set; }

		/// <summary>ユーザーレイヤー 1 の設定を取得します。</summary>
		public LayerMap UserLayer1Map { get; private set; }

		/// <summary>編集を元に戻すための管理を取得します。</summary>
		public UndoManager UndoManager
		{
			get { return this.undoManager; }
		}

		/// <summary>モデルの値の変更を記録する元に戻すエンジンを取得します。</summary>
		public SimpleUndoEngine UndoEngine
		{
			get { return this.undoEngine; }
		}

		/// <summary>モデルに加えられた拡張を取得します。</summary>
		public IEnumerable<ModelExtensionBase> Extensions
		{
			get { return this.extensions; }
		}

		/// <summary>
		/// 拡張を加えます。同じ型の拡張は一つしか加えられません。
		/// </summary>
		public void AddExtension(ModelExtensionBase extension)
		{
			if (extension == null)
				throw new ArgumentNullException("extension");
			if (extension.Model != null)
				throw new InvalidOperationException("The extension already belongs to a model.");
			if (this.extensions.Any(e => e.GetType() == extension.GetType()))
				throw new InvalidOperationException("An extension of the type " + extension.GetType().Name + " is already added.");
			this.extensions.Add(extension);
			extension.Model = this;
		}

		/// <summary>指定した型の拡張を取得します。加えられていなければ null。</summary>
		public T GetExtension<T>() where T : ModelExtensionBase
		{
			return this.extensions.OfType<T>().FirstOrDefault();
		}

		/// <summary>記録する編集を始めます。</summary>
		public void BeginEdit(string label)
		{
			this.undoManager.BeginEdit(label);
		}

		/// <summary>編集を終え、記録を確定します。</summary>
		public void EndEdit()
		{
			this.undoManager.EndEdit();
		}

		/// <summary>編集を取り消し、記録を捨てます。</summary>
		public void DiscardEdit()
		{
			this.undoManager.DiscardEdit();
		}

		/// <summary>
		/// 本体のブロックの選択された要素に操作を適用します。
		/// </summary>
		/// <param name="records">操作を一つの編集として記録するとき true。</param>
		/// <param name="operation">適用する操作。</param>
		/// <returns>一つ以上の要素が操作を受け付けたとき true。</returns>
		public bool OperateSelections(bool records, ElementOperation operation)
		{
			if (operation == null)
				throw new ArgumentNullException("operation");
			if (records)
				this.undoManager.BeginEdit(operation.GetType().Name);
			try {
				return this.elementBlocks.Main.Operate(operation, ElementIteratorFilter.Selected);
			} finally {
				if (records)
					this.undoManager.EndEdit();
			}
		}
	}
}
