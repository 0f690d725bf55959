namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System;
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>エフェクトのパスです。</summary>
	public sealed class EffectPass
	{
		readonly Effect effect;

		internal EffectPass(Effect effect)
		{
			this.effect = effect;
		}

		/// <summary>The pass's input signature: the stand-in hands the whole compiled effect.</summary>
		public PassDescription Description
		{
			get { return new PassDescription(this.effect.NativeInterface, this.effect.BytecodeSize); }
		}

		/// <summary>Sets the pass's shaders and states on the context; the stand-in's context keeps no shaders.</summary>
		public void Apply(uint flags, DeviceContext context)
		{
			if (context == null) throw new ArgumentNullException("context");
		}
	}
}
