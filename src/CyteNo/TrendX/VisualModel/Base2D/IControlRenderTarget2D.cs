namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 二次元意匠要素用画面要素に必要なインターフェイスを定義します。
	/// </summary>
	public interface IControlRenderTarget2D : IControlRenderTarget
	{
		/// <summary>
		/// 選択されたコマンドが変更されたとき呼び出します。
		/// </summary>
		///  <param name="cursorDepth">
		/// コマンド実行時の座標系の深さを指定します。
		/// </param>
		void OnActiveCommandChanged(int? cursorDepth);
	}
}
