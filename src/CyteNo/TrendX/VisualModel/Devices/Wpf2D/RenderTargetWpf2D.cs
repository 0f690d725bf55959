using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// WPF で描画する描画先の基底を表します。
	/// </summary>
	public abstract class RenderTargetWpf2D : RenderTarget2D
	{
		/// <summary>既定のデバイス解像度で、新しい描画先を初期化します。</summary>
		protected RenderTargetWpf2D()
		{
		}

		/// <summary>デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="deviceResolution">デバイス解像度。</param>
		protected RenderTargetWpf2D(double deviceResolution)
			: base(deviceResolution)
		{
		}

		/// <summary>WPF の描画先が共有する描画コンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return GetContext<DeviceRenderContext>(); }
		}
	}
}
