// Stands in for the native interfaces that the wrappers only let go of: IDirect3DQuery9,
// IDirect3DStateBlock9, IDirect3DSwapChain9 (d3d9.h), ID3DXBuffer, ID3DXEffectPool, ID3DXSprite and
// ID3DXBaseMesh (d3dx9core.h, d3dx9effect.h, d3dx9mesh.h). Nothing in the stand-in makes them.
using System;

public struct IDirect3DQuery9
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

public struct IDirect3DStateBlock9
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

public struct IDirect3DSwapChain9
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

public struct ID3DXBuffer
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

public struct ID3DXEffectPool
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

public struct ID3DXSprite
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}

/// <summary>
/// A mesh keeps the device that made it.
/// </summary>
public unsafe struct ID3DXBaseMesh
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}

	public int GetDevice(out IDirect3DDevice9* device)
	{
		var kept = NativeObject.Of<MeshObject>(this.handle).Device;
		kept.AddRef();
		device = (IDirect3DDevice9*)kept.Pointer;
		return NativeObject.Ok;
	}
}

internal sealed class MeshObject : NativeObject
{
	internal DeviceObject Device;
}
