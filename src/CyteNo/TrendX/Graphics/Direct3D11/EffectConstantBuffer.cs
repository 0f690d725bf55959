namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>エフェクトの定数バッファー変数です。バインドするバッファーを保持します。</summary>
	public sealed class EffectConstantBuffer
	{
		internal EffectConstantBuffer()
		{
		}

		public D3DBuffer ConstantBuffer { get; set; }
	}
}
