namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System.Collections.Generic;

	/// <summary>エフェクトのテクニックを番号で取得します。一度取得したテクニックは同じインスタンスを返します。</summary>
	public sealed class EffectTechniqueCollection
	{
		readonly Effect effect;
		readonly Dictionary<uint, EffectTechnique> techniques = new Dictionary<uint, EffectTechnique>();

		internal EffectTechniqueCollection(Effect effect)
		{
			this.effect = effect;
		}

		public EffectTechnique this[uint index]
		{
			get
			{
				EffectTechnique technique;
				if (!this.techniques.TryGetValue(index, out technique))
				{
					technique = new EffectTechnique(this.effect);
					this.techniques.Add(index, technique);
				}
				return technique;
			}
		}
	}
}
