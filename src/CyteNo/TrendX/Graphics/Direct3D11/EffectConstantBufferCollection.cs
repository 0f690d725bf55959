namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System.Collections.Generic;

	/// <summary>エフェクトの定数バッファーを名前で取得します。一度取得した定数バッファーは同じインスタンスを返します。</summary>
	public sealed class EffectConstantBufferCollection
	{
		readonly Dictionary<string, EffectConstantBuffer> buffers = new Dictionary<string, EffectConstantBuffer>();

		internal EffectConstantBufferCollection(Effect effect)
		{
		}

		public EffectConstantBuffer this[string name]
		{
			get
			{
				EffectConstantBuffer buffer;
				if (!this.buffers.TryGetValue(name, out buffer))
				{
					buffer = new EffectConstantBuffer();
					this.buffers.Add(name, buffer);
				}
				return buffer;
			}
		}
	}
}
