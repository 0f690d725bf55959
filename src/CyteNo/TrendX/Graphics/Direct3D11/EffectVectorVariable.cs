namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>ベクトルの変数です（4個までのfloat）。</summary>
	public sealed class EffectVectorVariable
	{
		internal EffectVectorVariable()
		{
		}

		public float[] Vector { get; set; }
	}
}
