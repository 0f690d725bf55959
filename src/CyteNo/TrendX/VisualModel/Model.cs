namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry3D;
	using CyteNo.TrendX.VisualModel.Elements.Standard;

	/// <summary>
	/// 文書のモデルです。要素のブロック、レイヤーなどの設定と拡張を持ちます。要素の木と設定の変更は、
	/// <see cref="BeginEdit"/> と <see cref="EndEdit"/> の間で一つの編集として元に戻す記録に残ります。
	/// </summary>
	public partial class Model : IDisposable
	{
		private readonly ElementBlockCollection elementBlocks;
		private readonly List<ModelExtensionBase> extensions = new List<ModelExtensionBase>();
		private readonly UndoManager undoManager = new UndoManager();
		private readonly SimpleUndoEngine undoEngine = new SimpleUndoEngine();
		private readonly ElementTypeResourceCollection elementTypeResources = new ElementTypeResourceCollection();
		private int updateCount;
		private object background;

		/// <summary>空のモデルを初期化します。</summary>
		public Model()
		{
			this.elementBlocks = new ElementBlockCollection(this);
			this.ApplicationInformation = new ApplicationInformation();
			this.EffectiveArea = new Rect3D(new Vector3(-1e6, -1e6, -1e6), new Vector3(2e6, 2e6, 2e6));
			this.HomeArea = new HomeArea { Rect = this.EffectiveArea };
			this.EffectiveAreaZoomRange = 1050;
			this.NotationManager = new CyteNo.TrendX.Data.NotationManager.NotationManager();
			this.SheetTemplate = new Sheet();
			this.undoManager.AddEngine(this.undoEngine);
			foreach (ElementBlock block in this.elementBlocks.All)
				this.undoManager.AddEngine(block.Tree.UndoEngine);
			this.InitializeMaps();
		}

		/// <summary>文書を作るアプリケーションと文書の形式を取得します。</summary>
		public ApplicationInformation ApplicationInformation { get; private set; }

		/// <summary>数値の表記 (長さ、角度、座標など) を取得します。</summary>
		public CyteNo.TrendX.Data.NotationManager.NotationManager NotationManager { get; private set; }

		/// <summary>文書が保存の後で変わったかどうかを取得または設定します。記録した編集を終えると true になります。</summary>
		public bool IsModified { get; set; }

		/// <summary>新しい用紙の設定の見本を取得または設定します。</summary>
		public Sheet SheetTemplate { get; set; }

		/// <summary>モデルがセクションの要素を作るファクトリーを取得または設定します。設定されていなければ null。</summary>
		public SectionElementFactory SectionElementFactory { get; set; }

		/// <summary>モデルがグループの要素を作るファクトリーを取得または設定します。設定されていなければ null。</summary>
		public GroupElementFactory GroupElementFactory { get; set; }

		/// <summary>モデルが図形の要素を作るファクトリーを取得または設定します。設定されていなければ null。</summary>
		public ElementFactory FigureElementFactory { get; set; }

		/// <summary>
		/// 文書の背景 (書き出しなどがその色を使います) を取得または設定します。設定されていなければ白の背景です。
		/// 背景はオブジェクトとして持つので、モデルは WPF の色なしで読み込めます。
		/// </summary>
		public Background Background
		{
			get { return (Background)(this.background ?? (this.background = new Background())); }
			set { this.background = value; }
		}

		internal bool HasBackground
		{
			get { return this.background != null; }
		}

		/// <summary>要素のブロックを取得します。</summary>
		public ElementBlockCollection ElementBlocks
		{
			get { return this.elementBlocks; }
		}

		/// <summary>要素を置ける範囲 (ワールド座標) を取得または設定します。</summary>
		public Rect3D EffectiveArea { get; set; }

		/// <summary>ビューが初めに表示する範囲を取得します。</summary>
		public HomeArea HomeArea { get; private set; }

		/// <summary>ビューが有効な範囲の全体を表示するときの拡大の範囲を取得または設定します。</summary>
		public double EffectiveAreaZoomRange { get; set; }

		/// <summary>編集を元に戻すための管理を取得します。</summary>
		public UndoManager UndoManager
		{
			get { return this.undoManager; }
		}

		/// <summary>モデルの設定と拡張の変更を記録する元に戻すエンジンを取得します。</summary>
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
			this.undoManager.AddEngine(extension.UndoEngine);
		}

		/// <summary>指定した型の拡張を取得します。加えられていなければ null。</summary>
		public T GetExtension<T>() where T : ModelExtensionBase
		{
			return this.extensions.OfType<T>().FirstOrDefault();
		}

		/// <summary>記録する編集を始めます。編集は入れ子にでき、最も外側の編集が一つの記録になります。</summary>
		public void BeginEdit(string label)
		{
			this.undoManager.BeginEdit(label);
		}

		/// <summary>編集を終え、最も外側の編集なら記録を確定します。記録した編集なら文書は変わったものになります。</summary>
		public void EndEdit()
		{
			bool recording = this.undoManager.IsRecording;
			this.undoManager.EndEdit();
			if (recording && !this.undoManager.IsRecording)
				this.IsModified = true;
		}

		/// <summary>記録中の編集で変えたものを元に戻し、記録を捨てます。<see cref="EndEdit"/> は続けて呼びます。</summary>
		public void DiscardEdit()
		{
			this.undoManager.DiscardEdit();
		}

		/// <summary>
		/// ビューの更新をまとめる区間を始めます。区間は入れ子にでき、最も外側の区間の終わりでビューが更新されます。
		/// </summary>
		public void BeginUpdate()
		{
			this.updateCount++;
		}

		/// <summary>ビューの更新をまとめる区間を終えます。</summary>
		public void EndUpdate()
		{
			this.EndUpdate(true);
		}

		/// <summary>ビューの更新をまとめる区間を終えます。</summary>
		/// <param name="updates">最も外側の区間の終わりでビューを更新するとき true。</param>
		public void EndUpdate(bool updates)
		{
			if (this.updateCount == 0)
				throw new InvalidOperationException("No update is in progress.");
			if (--this.updateCount == 0 && updates)
				this.UpdateRender(UpdateRenderContent.All);
		}

		/// <summary>ビューの更新をまとめる区間の中かどうかを取得します。</summary>
		public bool IsUpdating
		{
			get { return this.updateCount != 0; }
		}

		/// <summary>本体のブロックに選択された要素があるかどうかを返します。</summary>
		public bool HasSelections()
		{
			return this.HasSelections(false);
		}

		/// <summary>本体のブロックに選択された要素があるかどうかを返します。</summary>
		/// <param name="editableOnly">編集できる (ロックされず、レイヤーが検索できる) 要素だけを数えるとき true。</param>
		public bool HasSelections(bool editableOnly)
		{
			var iterator = new ElementIterator(this.elementBlocks.Main);
			iterator.Filter = ElementIteratorFilter.Selected | (editableOnly ? ElementIteratorFilter.Editable : ElementIteratorFilter.None);
			return iterator.SeekNext();
		}

		/// <summary>
		/// 本体のブロックに、選択されていて編集できない要素 (ロックされたもの、検索できないレイヤーのもの)
		/// があるかどうかを返します。
		/// </summary>
		public bool HasUneditableSelections()
		{
			var iterator = new ElementIterator(this.elementBlocks.Main);
			iterator.Filter = ElementIteratorFilter.Selected;
			var editable = iterator.Clone();
			editable.Filter = ElementIteratorFilter.Selected | ElementIteratorFilter.Editable;
			while (iterator.SeekNext()) {
				editable.Seek(iterator);
				if (!editable.IsMatched)
					return true;
			}
			return false;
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
			this.undoManager.BeginEdit(records, operation.GetType().Name);
			try {
				return this.elementBlocks.Main.Operate(operation, ElementIteratorFilter.Tracked);
			} finally {
				this.undoManager.EndEdit();
			}
		}

		/// <summary>要素の型ごとの描画の資源を取得します。</summary>
		public ElementTypeResourceCollection ElementTypeResources
		{
			get { return this.elementTypeResources; }
		}

		/// <summary>要素の資源と、要素の型ごとの描画の資源を解放します。</summary>
		public void Dispose()
		{
			foreach (ElementBlock block in this.elementBlocks.All)
				block.Dispose();
			this.elementTypeResources.DisposeResources(null);
		}
	}
}
