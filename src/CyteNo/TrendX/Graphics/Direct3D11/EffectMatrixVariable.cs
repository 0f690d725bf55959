namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>行列の変数です（16個のfloat、行優先）。</summary>
	public sealed class EffectMatrixVariable
	{
		internal EffectMatrixVariable()
		{
		}

		public float[] Matrix { get; set; }
	}
}
