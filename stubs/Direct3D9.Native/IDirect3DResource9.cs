// Stands in for the native interfaces IDirect3DResource9, IDirect3DVertexBuffer9 and
// IDirect3DIndexBuffer9 (d3d9.h): a buffer keeps its bytes, which Lock hands out until Unlock.
using System;
using System.Runtime.InteropServices;

internal sealed class BufferObject : NativeObject
{
	internal readonly byte[] Data;
	internal readonly uint Format;
	internal readonly uint Usage;
	internal readonly uint Pool;
	private GCHandle pin;

	internal BufferObject(uint length, uint format, uint usage, uint pool)
	{
		this.Data = new byte[length];
		this.Format = format;
		this.Usage = usage;
		this.Pool = pool;
	}

	/// <summary>
	/// A size of 0 locks the buffer from the offset to its end.
	/// </summary>
	internal int Lock(uint offset, uint size, out IntPtr data)
	{
		data = IntPtr.Zero;
		if (this.pin.IsAllocated || offset > this.Data.Length || (size != 0 && offset + size > this.Data.Length))
		{
			return InvalidCall;
		}
		this.pin = GCHandle.Alloc(this.Data, GCHandleType.Pinned);
		data = this.pin.AddrOfPinnedObject() + (int)offset;
		return Ok;
	}

	internal int Unlock()
	{
		if (!this.pin.IsAllocated)
		{
			return InvalidCall;
		}
		this.pin.Free();
		return Ok;
	}
}

public struct IDirect3DResource9
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

public struct IDirect3DVertexBuffer9
{
	private IntPtr handle;

	public int Lock(uint offset, uint size, out IntPtr data, uint flags)
	{
		return NativeObject.Of<BufferObject>(this.handle).Lock(offset, size, out data);
	}

	public int Unlock()
	{
		return NativeObject.Of<BufferObject>(this.handle).Unlock();
	}

	public int GetDesc(out D3DVERTEXBUFFER_DESC description)
	{
		var buffer = NativeObject.Of<BufferObject>(this.handle);
		description = new D3DVERTEXBUFFER_DESC { Format = buffer.Format, Usage = buffer.Usage, Pool = buffer.Pool, Size = (uint)buffer.Data.Length };
		return NativeObject.Ok;
	}
}

public struct IDirect3DIndexBuffer9
{
	private IntPtr handle;

	public int Lock(uint offset, uint size, out IntPtr data, uint flags)
	{
		return NativeObject.Of<BufferObject>(this.handle).Lock(offset, size, out data);
	}

	public int Unlock()
	{
		return NativeObject.Of<BufferObject>(this.handle).Unlock();
	}
}
