namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 二次元のビューで入力する点を、要素やグリッドに合わせるものです。
	/// </summary>
	public class Snapper2D : Snapper
	{
		/// <summary>指定した二次元のビューの入力を合わせるものを初期化します。</summary>
		public Snapper2D(View2D view)
			: base(view)
		{
		}
	}
}
