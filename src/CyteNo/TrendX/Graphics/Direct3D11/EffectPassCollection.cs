namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System.Collections.Generic;

	/// <summary>テクニックのパスを番号で取得します。一度取得したパスは同じインスタンスを返します。</summary>
	public sealed class EffectPassCollection
	{
		readonly Effect effect;
		readonly Dictionary<uint, EffectPass> passes = new Dictionary<uint, EffectPass>();

		internal EffectPassCollection(Effect effect)
		{
			this.effect = effect;
		}

		public EffectPass this[uint index]
		{
			get
			{
				EffectPass pass;
				if (!this.passes.TryGetValue(index, out pass))
				{
					pass = new EffectPass(this.effect);
					this.passes.Add(index, pass);
				}
				return pass;
			}
		}
	}
}
