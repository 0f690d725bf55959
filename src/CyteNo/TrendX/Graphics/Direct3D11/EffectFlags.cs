namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System;

	/// <summary>エフェクトの作成オプションです。</summary>
	[Flags]
	public enum EffectFlags
	{
		None = 0,
		Debug = 1,
	}
}
