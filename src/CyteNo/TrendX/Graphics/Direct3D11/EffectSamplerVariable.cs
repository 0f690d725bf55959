namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>サンプラーの変数です。スタンドインは設定されたサンプラーを読み返さないため保持しません。</summary>
	public sealed class EffectSamplerVariable
	{
		internal EffectSamplerVariable()
		{
		}

		public void SetSampler(uint index, SamplerState sampler)
		{
		}
	}
}
