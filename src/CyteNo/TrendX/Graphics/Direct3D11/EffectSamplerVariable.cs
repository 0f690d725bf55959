namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System.Collections.Generic;
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>サンプラーの変数です。配列の要素ごとにサンプラーを保持します。</summary>
	public sealed class EffectSamplerVariable
	{
		readonly Dictionary<uint, SamplerState> samplers = new Dictionary<uint, SamplerState>();

		internal EffectSamplerVariable()
		{
		}

		public void SetSampler(uint index, SamplerState sampler)
		{
			this.samplers[index] = sampler;
		}
	}
}
