using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="ViewControl"/> の画面へ描く描画先であることを表します。
	/// </summary>
	public interface IControlRenderTarget
	{
		/// <summary>描画先がコントロールに表示する描画を取得します。描画先はこの描画（保持される描画グループ）を描き直します。</summary>
		Drawing Drawing { get; }
	}
}
