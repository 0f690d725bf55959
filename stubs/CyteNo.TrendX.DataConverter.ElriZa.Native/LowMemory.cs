// Stand-in for the native heap of the ElriZa drawing reader. The converter keeps native pointers in
// 32-bit fields (it was built for a 32-bit process), so every block handed out lies below 2 GiB:
// blocks are carved from anonymous mappings placed there. Memory is zero-filled and is not reused.
using System;
using System.Runtime.InteropServices;

internal static unsafe class LowMemory
{
	private const int ChunkSize = 16 << 20;
	private static readonly object gate = new object();
	private static long hint = 0x10000000;
	private static byte* next;
	private static byte* end;

	[DllImport("libc", EntryPoint = "mmap", SetLastError = true)]
	private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

	[DllImport("libc", EntryPoint = "munmap")]
	private static extern int munmap(IntPtr address, UIntPtr length);

	/// <summary>
	/// A zero-filled block of at least <paramref name="size"/> bytes, aligned to 8, below 2 GiB.
	/// </summary>
	public static void* Allocate(uint size)
	{
		lock (gate)
		{
			long length = ((long)size + 7) & ~7L;
			if (length > ChunkSize)
				throw new OutOfMemoryException();
			if (next == null || end - next < length)
				MapChunk();
			byte* block = next;
			next += length == 0 ? 8 : length;
			return block;
		}
	}

	private static void MapChunk()
	{
		// PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS; the address is a hint that the kernel
		// keeps while that range is free.
		while (hint + ChunkSize < 0x7FFFFFFF)
		{
			IntPtr address = mmap(new IntPtr(hint), new UIntPtr(ChunkSize), 3, 0x22, -1, IntPtr.Zero);
			hint += ChunkSize;
			if (address == new IntPtr(-1))
				continue;
			if ((long)address + ChunkSize <= 0x7FFFFFFF)
			{
				next = (byte*)address;
				end = next + ChunkSize;
				return;
			}
			munmap(address, new UIntPtr(ChunkSize));
		}
		throw new OutOfMemoryException("no native memory below 2 GiB");
	}
}
