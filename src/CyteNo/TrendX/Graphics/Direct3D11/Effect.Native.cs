namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

	/// <summary>
	/// The effect's creation and release. The native effect stands in as a block of memory that
	/// holds the compiled effect; techniques, passes and variables are kept by the collections, by
	/// index or name, as they are asked for.
	/// </summary>
	public sealed partial class Effect
	{
		~Effect()
		{
			Dispose(false);
		}

		/// <summary>The bytes of the compiled effect, which NativeInterface points at.</summary>
		internal uint BytecodeSize { get; private set; }

		public static unsafe Effect Create(D3DDevice device, byte[] data, EffectFlags fxFlags)
		{
			if (device == null) throw new ArgumentNullException("device");
			if (data == null) throw new ArgumentNullException("data");

			var memory = Marshal.AllocHGlobal(Math.Max(data.Length, sizeof(NativeEffectHandle)));
			Marshal.Copy(data, 0, memory, data.Length);
			return new Effect((NativeEffectHandle*)memory) { BytecodeSize = (uint)data.Length };
		}

		/// <summary>Drops the effect's reflection data once its variables are fetched; the stand-in keeps none to drop.</summary>
		public void Optimize()
		{
		}

		unsafe void Dispose(bool disposing)
		{
			if (this.nativeEffect == null) return;
			Marshal.FreeHGlobal(new IntPtr(this.nativeEffect));
			this.nativeEffect = null;
		}
	}

	public sealed partial class ThreadPump
	{
		/// <summary>The stand-in holds no native pump behind the address: releasing drops it.</summary>
		unsafe void Dispose(bool disposing)
		{
			this.nativeThreadPump = null;
		}
	}
}
