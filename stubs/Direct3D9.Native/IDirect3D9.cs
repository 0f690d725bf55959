// Stands in for the native interfaces IDirect3D9 and IDirect3D9Ex (d3d9.h): one adapter that can
// make devices. A stand-in, not a device: the devices it makes keep what they are given and draw
// nothing.
using System;

internal sealed class Direct3DObject : NativeObject
{
	/// <summary>
	/// The capabilities that the stand-in's adapter reports: hardware transform and lighting
	/// (D3DDEVCAPS_HWTRANSFORMANDLIGHT, 0x10000), 32-bit indices and textures of any size.
	/// </summary>
	internal static readonly D3DCAPS9 Caps = new D3DCAPS9 { DevCaps = 0x10000u, MaxVertexIndex = 0xFFFFFFu };

	internal readonly bool IsEx;

	internal Direct3DObject(bool isEx)
	{
		this.IsEx = isEx;
	}

	internal int CreateDevice(uint adapter, ref D3DPRESENT_PARAMETERS presentationParameters, out DeviceObject device)
	{
		device = null;
		if (adapter != 0)
		{
			return InvalidCall;
		}
		device = new DeviceObject(this.IsEx, presentationParameters);
		return Ok;
	}
}

public unsafe struct IDirect3D9
{
	private IntPtr handle;

	private Direct3DObject Object
	{
		get { return NativeObject.Of<Direct3DObject>(this.handle); }
	}

	public uint Release()
	{
		return this.Object.Release();
	}

	/// <summary>
	/// The stand-in has one adapter.
	/// </summary>
	public uint GetAdapterCount()
	{
		return 1u;
	}

	public int GetAdapterIdentifier(uint adapter, uint flags, out D3DADAPTER_IDENTIFIER9 identifier)
	{
		identifier = new D3DADAPTER_IDENTIFIER9 { Description = "Direct3D 9 stand-in adapter" };
		return adapter == 0 ? NativeObject.Ok : NativeObject.InvalidCall;
	}

	public int GetDeviceCaps(uint adapter, uint deviceType, out D3DCAPS9 caps)
	{
		caps = Direct3DObject.Caps;
		return adapter == 0 ? NativeObject.Ok : NativeObject.InvalidCall;
	}

	/// <summary>
	/// Any depth format (D3DFMT_D16_LOCKABLE 70 to D3DFMT_D32_LOCKABLE 84) matches any render
	/// target format.
	/// </summary>
	public int CheckDepthStencilMatch(uint adapter, uint deviceType, uint adapterFormat, uint renderTargetFormat, uint depthStencilFormat)
	{
		if (adapter != 0)
		{
			return NativeObject.InvalidCall;
		}
		return depthStencilFormat >= 70u && depthStencilFormat <= 84u ? NativeObject.Ok : NativeObject.NotAvailable;
	}

	public int CreateDevice(uint adapter, uint deviceType, IntPtr focusWindow, uint behaviorFlags, ref D3DPRESENT_PARAMETERS presentationParameters, out IDirect3DDevice9* device)
	{
		DeviceObject created;
		var result = this.Object.CreateDevice(adapter, ref presentationParameters, out created);
		device = created == null ? null : (IDirect3DDevice9*)created.Pointer;
		return result;
	}
}

public unsafe struct IDirect3D9Ex
{
	private IntPtr handle;

	/// <summary>
	/// A full-screen display mode is refused: the stand-in's devices are windowed.
	/// </summary>
	public int CreateDeviceEx(uint adapter, uint deviceType, IntPtr focusWindow, uint behaviorFlags, ref D3DPRESENT_PARAMETERS presentationParameters, D3DDISPLAYMODEEX* fullscreenDisplayMode, out IDirect3DDevice9Ex* device)
	{
		device = null;
		if (fullscreenDisplayMode != null)
		{
			return NativeObject.InvalidCall;
		}
		DeviceObject created;
		var result = NativeObject.Of<Direct3DObject>(this.handle).CreateDevice(adapter, ref presentationParameters, out created);
		device = created == null ? null : (IDirect3DDevice9Ex*)created.Pointer;
		return result;
	}
}
