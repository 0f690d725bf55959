namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Math.Geometry3D;

	public partial class ElementIterator
	{
		/// <summary>
		/// 現在の要素の範囲を返します。<see cref="Filter"/> に合わない子孫は含めません。
		/// </summary>
		/// <param name="type">範囲の種類。</param>
		/// <param name="view">範囲を求めるビュー。ない場合は null。</param>
		/// <returns>範囲がなければ null。</returns>
		public Rect3D? GetBounds(ElementBoundsType type, View view)
		{
			var operation = new GetBoundsElementOperation(this.Model, view, type);
			this.Operate(operation);
			return operation.ResultBounds;
		}

		/// <summary>現在の要素の描画を消します。要素のあった範囲がすべてのビューで描き直されます。</summary>
		public void Erase()
		{
			this.UpdateRenderInViews();
		}

		/// <summary>
		/// 現在の要素を、モデルのビューが表示するとおり (選択された状態も) に描きます。要素の範囲がすべてのビューで描き直されます。
		/// </summary>
		public void Draw()
		{
			this.UpdateRenderInViews();
		}

		private void UpdateRenderInViews()
		{
			Model model = this.Model;
			if (model == null)
				return;
			foreach (View view in model.Views) {
				Rect3D? bounds = this.GetBounds(ElementBoundsType.DrawBounds, view);
				view.UpdateRender(UpdateRenderContent.Element, bounds);
			}
		}
	}
}
