namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// モデルを表示するビューと、その描画の更新です。
	/// </summary>
	public partial class Model
	{
		private ViewCollection views;
		private int drawElementsCount;

		/// <summary>モデルを表示するビューを取得します。</summary>
		public ViewCollection Views
		{
			get { return this.views ?? (this.views = new ViewCollection(this)); }
		}

		/// <summary>モデルのビューにつながったコマンドの管理を、重なりなく取得します。</summary>
		public IEnumerable<CommandManager> CommandManagers
		{
			get { return this.Views.Select(view => view.CommandManager).Where(manager => manager != null).Distinct(); }
		}

		/// <summary>すべてのコマンドの管理で、実行中のコマンドの状態を更新します。</summary>
		public void RefreshCommand()
		{
			foreach (CommandManager manager in this.CommandManagers.ToArray())
				manager.RefreshCommand();
		}

		/// <summary>
		/// 要素の描画をまとめて変える区間を始めます。区間は入れ子にでき、最も外側の区間の終わりで、すべてのビューが
		/// 要素を描き直します。
		/// </summary>
		/// <param name="erasesSelections">区間の間、選択の表示も描き直すとき true。</param>
		public void BeginDrawElements(bool erasesSelections)
		{
			this.drawElementsCount++;
		}

		/// <summary>要素の描画をまとめて変える区間を終えます。</summary>
		public void EndDrawElements()
		{
			if (this.drawElementsCount == 0)
				throw new System.InvalidOperationException("No drawing of elements is in progress.");
			if (--this.drawElementsCount == 0)
				this.UpdateRender(UpdateRenderContent.Element);
		}

		/// <summary>選択された要素を描き直す前に呼びます。<see cref="DrawSelections()"/> と対にします。</summary>
		public void EraseSelections()
		{
			this.EraseSelections(true);
		}

		/// <summary>選択された要素を描き直す前に呼びます。</summary>
		/// <param name="erasesTrackers">選択のトラッカーも消すとき true。</param>
		public void EraseSelections(bool erasesTrackers)
		{
			this.BeginDrawElements(erasesTrackers);
		}

		/// <summary>選択された要素を描き直します。</summary>
		public void DrawSelections()
		{
			this.DrawSelections(true);
		}

		/// <summary>選択された要素を描き直します。</summary>
		/// <param name="drawsTrackers">選択のトラッカーも描くとき true。</param>
		public void DrawSelections(bool drawsTrackers)
		{
			this.EndDrawElements();
		}

		/// <summary>待っている描画の更新を、すべてのビューで今行います。</summary>
		public void FlushDispatchedRender()
		{
			if (this.drawElementsCount == 0 && !this.IsUpdating)
				this.UpdateRender(UpdateRenderContent.Element);
		}

		private void UpdateRender(UpdateRenderContent content)
		{
			foreach (View view in this.Views.ToArray())
				view.UpdateRender(content);
		}
	}
}
