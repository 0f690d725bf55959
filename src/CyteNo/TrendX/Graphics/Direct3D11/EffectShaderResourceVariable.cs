namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>シェーダーリソース（テクスチャ）の変数です。</summary>
	public sealed class EffectShaderResourceVariable
	{
		internal EffectShaderResourceVariable()
		{
		}

		public ShaderResourceView Resource { get; set; }
	}
}
