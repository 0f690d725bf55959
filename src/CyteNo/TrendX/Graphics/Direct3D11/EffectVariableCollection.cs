namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System.Collections.Generic;

	/// <summary>エフェクトの変数を名前で取得します。一度取得した変数は同じインスタンスを返します。</summary>
	public sealed class EffectVariableCollection
	{
		readonly Dictionary<string, EffectVariable> variables = new Dictionary<string, EffectVariable>();

		internal EffectVariableCollection(Effect effect)
		{
		}

		public EffectVariable this[string name]
		{
			get
			{
				EffectVariable variable;
				if (!this.variables.TryGetValue(name, out variable))
				{
					variable = new EffectVariable();
					this.variables.Add(name, variable);
				}
				return variable;
			}
		}
	}
}
