namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// ビューで入力する点を、要素やグリッドに合わせるものです。ビューが一つずつ持ちます。
	/// </summary>
	public class Snapper
	{
		private readonly View view;

		/// <summary>指定したビューの入力を合わせるものを初期化します。</summary>
		public Snapper(View view)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			this.view = view;
		}

		/// <summary>入力を合わせるビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}
	}
}
