using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// Direct3D 11 で描画する 3D の描画先を表します。デバイスはすべての描画先が共有します。
	/// </summary>
	public abstract class RenderTargetDirect3D11 : RenderTarget3D
	{
		/// <summary>デバイスを保持する描画コンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return GetContext<DeviceRenderContext>(); }
		}
	}
}
