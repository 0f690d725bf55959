namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="ViewControl"/> の画面へ描く描画先であることを表します。
	/// </summary>
	public interface IControlRenderTarget
	{
	}
}
