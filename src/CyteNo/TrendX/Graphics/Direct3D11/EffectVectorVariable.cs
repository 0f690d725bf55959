namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>ベクトルの変数です。</summary>
	public sealed class EffectVectorVariable
	{
		internal EffectVectorVariable()
		{
		}
	}
}
