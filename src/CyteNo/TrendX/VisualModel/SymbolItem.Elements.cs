namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.VisualModel.Base2D;

	public sealed partial class SymbolItem
	{
		/// <summary>
		/// 記号の要素 (記号のブロックで項目の根の下にあるもの) の外接矩形を、記号の座標で求めます。
		/// </summary>
		/// <param name="symbolKey">この記号の番号。</param>
		/// <returns>外接矩形。記号がマップにないか、要素がなければ空の矩形。</returns>
		public Rect2D GetElementBounds(uint symbolKey)
		{
			var map = this.Collection as SymbolMap;
			ElementIterator iterator = map != null ? map.GetElementsRoot(symbolKey) : null;
			Rect2D bounds = Rect2D.Empty;
			if (iterator == null)
				return bounds;
			var operation = new GetBoundsElementOperation(map.Model, null, ElementBoundsType.Default);
			iterator.SetScope();
			try {
				iterator.Operate(operation);
			} finally {
				iterator.ResetScope();
			}
			if (operation.ResultBounds.HasValue)
				bounds.Unite((Rect2D)operation.ResultBounds.Value);
			return bounds;
		}

		/// <summary>
		/// 記号の要素を、記号の原点を中心に拡大して描画先に描きます。要素の複製を拡大して描き、記号の要素は変えません。
		/// </summary>
		/// <param name="symbolKey">この記号の番号。</param>
		/// <param name="model">記号を持つモデル。</param>
		/// <param name="view">描くビュー。描画先がビューに接続されていなければ、描く間だけ接続します。ない場合は null。</param>
		/// <param name="renderTarget">描画先。</param>
		/// <param name="scale">拡大率。</param>
		/// <param name="preview">プレビューとして描くとき true。</param>
		public void Draw(uint symbolKey, Model model, View2D view, RenderTarget2D renderTarget, double scale, bool preview)
		{
			if (model.SymbolMap.GetElementsRoot(symbolKey) == null)
				return;
			bool attaches = view != null && renderTarget.View == null;
			if (attaches)
				renderTarget.AttachView(view);
			using (var block = new ElementBlock(model, false, false)) {
				try {
					model.SymbolMap.CopyElements(symbolKey, new ElementIterator(block), ElementRelationship.Children);
					if (scale != 1.0)
						block.Operate(new Transform2DElementOperation(Matrix2D.Scaling(scale), true), ElementIteratorFilter.None);
					ElementDrawContext context = renderTarget.GetElementDrawContext(ElementDrawMethod.Synchronous, block);
					if (context == null)
						return;
					context.IsPreview = preview;
					var iterator = new ElementIterator(block);
					iterator.Filter = ElementIteratorFilter.ElementVisible;
					while (iterator.SeekNext())
						iterator.Draw(context, false);
				} finally {
					if (attaches)
						renderTarget.DetachView(view);
				}
			}
		}
	}
}
