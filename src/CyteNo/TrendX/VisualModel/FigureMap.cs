namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 番号ごとの図形の設定と、根の図形 (図形に属さない要素) の縮尺と表示です。変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class FigureMap : MapBase<FigureItem>
	{
		private readonly Model model;
		private readonly RootFigure root = new RootFigure();

		internal FigureMap(Model model)
			: base(model.UndoEngine)
		{
			this.model = model;
		}

		/// <summary>根の図形の縮尺 (用紙の上の長さ / 実際の長さ。1:100 なら 0.01) を取得または設定します。既定は 1 です。</summary>
		public double RootScale
		{
			get { return this.root.Scale; }
			set
			{
				if (this.root.Scale == value)
					return;
				this.UndoEngine.RecordItem(this.root, null);
				this.root.Scale = value;
				this.RaiseChanged();
			}
		}

		/// <summary>根の図形の要素 (図形に属さないもの) を表示するかどうかを取得または設定します。</summary>
		public bool RootIsVisible
		{
			get { return this.root.IsVisible; }
			set
			{
				if (this.root.IsVisible == value)
					return;
				this.UndoEngine.RecordItem(this.root, null);
				this.root.IsVisible = value;
				this.RaiseChanged();
			}
		}

		/// <summary>
		/// モデルの要素を図形の設定に合わせます。表示されない図形 (根を含む) の要素の選択を外します。
		/// </summary>
		public void RegulateModel()
		{
			var iterator = new ElementIterator(this.model.ElementBlocks.Main);
			iterator.Filter = ElementIteratorFilter.Selected;
			while (iterator.SeekNext()) {
				if (!this.IsVisibleAt(iterator))
					iterator.Select(false);
			}
		}

		/// <summary>走査の要素の属する (最も内側の) 図形が表示されるかどうかを返します。</summary>
		private bool IsVisibleAt(ElementIterator iterator)
		{
			ElementIterator figure = iterator.Clone();
			do {
				var element = figure.Element as IFigureElement;
				if (element != null) {
					FigureItem item;
					return !this.TryGetValue(element.Key, out item) || item.IsVisible;
				}
			} while (figure.SeekParent());
			return this.root.IsVisible;
		}

		/// <summary>
		/// 根の図形の設定です。マップ自身の項目の出し入れの記録と分けて、元に戻す記録に残します。
		/// </summary>
		private sealed class RootFigure : ISimpleUndoItem
		{
			public double Scale = 1.0;
			public bool IsVisible = true;

			bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
			{
				data.Add(this.Scale);
				data.Add(this.IsVisible);
				return true;
			}

			bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
			{
				this.Scale = (double)data[index++];
				this.IsVisible = (bool)data[index++];
				return true;
			}
		}
	}
}
