namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 二次元意匠要素へ、コマンド実行の情報を提供する画面要素に必要な項目を定義します。
	/// </summary>
	public interface ICommand2D
	{
		/// <summary>
		/// 使用するツールを取得します。
		/// </summary>
		Command2DTool Tool { get; }
	}
}
