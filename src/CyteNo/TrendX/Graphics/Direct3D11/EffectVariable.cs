namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>エフェクトの変数です。型ごとの見方（As～）は同じ変数の値を共有します。</summary>
	public sealed class EffectVariable
	{
		EffectShaderResourceVariable shaderResource;
		EffectSamplerVariable sampler;
		EffectMatrixVariable matrix;
		EffectVectorVariable vector;

		internal EffectVariable()
		{
		}

		public EffectShaderResourceVariable AsShaderResource
		{
			get { return this.shaderResource ?? (this.shaderResource = new EffectShaderResourceVariable()); }
		}

		public EffectSamplerVariable AsSampler
		{
			get { return this.sampler ?? (this.sampler = new EffectSamplerVariable()); }
		}

		public EffectMatrixVariable AsMatrix
		{
			get { return this.matrix ?? (this.matrix = new EffectMatrixVariable()); }
		}

		public EffectVectorVariable AsVector
		{
			get { return this.vector ?? (this.vector = new EffectVectorVariable()); }
		}
	}
}
