namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルを表示するビューです。
	/// </summary>
	public partial class Model
	{
		private ViewCollection views;

		/// <summary>モデルを表示するビューを取得します。</summary>
		public ViewCollection Views
		{
			get { return this.views ?? (this.views = new ViewCollection(this)); }
		}
	}
}
