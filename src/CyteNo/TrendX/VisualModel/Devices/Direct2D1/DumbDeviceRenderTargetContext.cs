using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// 与えられた Direct2D の描画先（素材の模様のビットマップなど）へ描く、描画先のコンテキストです。
	/// </summary>
	public sealed class DumbDeviceRenderTargetContext : DeviceRenderTargetContext
	{
		/// <summary>デバイスのコンテキストと Direct2D の描画先を指定して初期化します。大きさは描画先のピクセルの大きさです。</summary>
		/// <param name="renderContext">デバイスのコンテキスト。</param>
		/// <param name="d2dRenderTarget">描く Direct2D の描画先。</param>
		public DumbDeviceRenderTargetContext(DeviceRenderContext renderContext, D2DRenderTarget d2dRenderTarget)
			: base(renderContext, (int)d2dRenderTarget.PixelSize.Width, (int)d2dRenderTarget.PixelSize.Height, 1d)
		{
			this.DumbRenderTarget = new RenderTargetHolder(this, d2dRenderTarget);
		}

		/// <summary>Direct2D の描画先を包む面を取得します。</summary>
		internal RenderTargetHolder DumbRenderTarget { get; private set; }
	}
}
