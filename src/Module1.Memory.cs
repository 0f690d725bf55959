using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native heap functions of the mixed build that 004 calls: ᜀ allocates a zero-filled block
/// (operator new), ᜂ frees one (operator delete; null is ignored).
/// </summary>
internal partial class Module1
{
	internal unsafe static void* ᜀ(uint size)
	{
		byte* block = (byte*)Marshal.AllocHGlobal((int)size);
		new Span<byte>(block, (int)size).Clear();
		return block;
	}

	internal unsafe static void ᜂ(void* block)
	{
		if (block != null)
		{
			Marshal.FreeHGlobal((IntPtr)block);
		}
	}
}
