namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D ビューを表示するコントロールを表します。
	/// </summary>
	public abstract class ViewControl2D : ViewControl
	{
		/// <summary>描画先を指定して、新しいコントロールのインスタンスを初期化します。</summary>
		/// <param name="renderTargets">コントロールが持つ描画先。</param>
		protected ViewControl2D(params RenderTarget[] renderTargets)
			: base(renderTargets)
		{
		}

		/// <summary>表示している 2D ビューを取得します。</summary>
		public new View2D View
		{
			get { return (View2D)base.View; }
		}
	}
}
