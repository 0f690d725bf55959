namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>エフェクトのテクニックです。</summary>
	public sealed class EffectTechnique
	{
		internal EffectTechnique(Effect effect)
		{
			this.Passes = new EffectPassCollection(effect);
		}

		public EffectPassCollection Passes { get; private set; }
	}
}
