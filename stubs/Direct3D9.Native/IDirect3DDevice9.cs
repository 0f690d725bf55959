// Stands in for the native interfaces IDirect3DDevice9 and IDirect3DDevice9Ex (d3d9.h). A stand-in,
// not a device: buffers, textures and surfaces are created with their sizes, formats and bytes,
// declarations as bare objects; what is bound (stream sources, render targets, the viewport) is
// kept so that the Get calls answer from it; drawing, clearing and other state-setting do nothing.
using System;
using System.Collections.Generic;

internal sealed unsafe class DeviceObject : NativeObject
{
	internal readonly bool IsEx;
	internal D3DVIEWPORT9 Viewport;
	private SurfaceObject backBuffer;
	private readonly SurfaceObject[] renderTargets = new SurfaceObject[4];
	private readonly Dictionary<uint, StreamSource> streamSources = new Dictionary<uint, StreamSource>();

	internal struct StreamSource
	{
		internal BufferObject Buffer;
		internal uint Offset;
		internal uint Stride;
	}

	internal DeviceObject(bool isEx, D3DPRESENT_PARAMETERS presentationParameters)
	{
		this.IsEx = isEx;
		this.Reset(presentationParameters);
	}

	/// <summary>
	/// Makes a new back buffer from the parameters (a zero size is taken as one pixel) and binds it
	/// as render target 0, with a viewport over all of it.
	/// </summary>
	internal int Reset(D3DPRESENT_PARAMETERS presentationParameters)
	{
		var width = Math.Max(presentationParameters.BackBufferWidth, 1u);
		var height = Math.Max(presentationParameters.BackBufferHeight, 1u);
		var surface = new SurfaceObject(width, height, presentationParameters.BackBufferFormat);
		Exchange(ref this.backBuffer, surface);
		surface.Release();
		this.SetRenderTarget(0, this.backBuffer);
		this.Viewport = new D3DVIEWPORT9 { Width = width, Height = height, MaxZ = 1f };
		return Ok;
	}

	internal int SetRenderTarget(uint index, SurfaceObject surface)
	{
		if (index >= this.renderTargets.Length || (index == 0 && surface == null))
		{
			return InvalidCall;
		}
		Exchange(ref this.renderTargets[index], surface);
		return Ok;
	}

	internal SurfaceObject GetRenderTarget(uint index)
	{
		return index < this.renderTargets.Length ? this.renderTargets[index] : null;
	}

	internal void SetStreamSource(uint stream, BufferObject buffer, uint offset, uint stride)
	{
		StreamSource kept;
		this.streamSources.TryGetValue(stream, out kept);
		Exchange(ref kept.Buffer, buffer);
		kept.Offset = offset;
		kept.Stride = stride;
		this.streamSources[stream] = kept;
	}

	internal StreamSource GetStreamSource(uint stream)
	{
		StreamSource kept;
		this.streamSources.TryGetValue(stream, out kept);
		return kept;
	}

	protected override void OnFinalRelease()
	{
		for (uint i = 0; i < this.renderTargets.Length; i++)
		{
			Exchange(ref this.renderTargets[i], null);
		}
		foreach (var stream in new List<uint>(this.streamSources.Keys))
		{
			this.SetStreamSource(stream, null, 0, 0);
		}
		Exchange(ref this.backBuffer, null);
	}
}

public unsafe struct IDirect3DDevice9
{
	private IntPtr handle;

	private DeviceObject Object
	{
		get { return NativeObject.Of<DeviceObject>(this.handle); }
	}

	public uint Release()
	{
		return this.Object.Release();
	}

	public int QueryInterface(out IDirect3DDevice9Ex* deviceEx)
	{
		var device = this.Object;
		deviceEx = null;
		if (!device.IsEx)
		{
			return NativeObject.NoInterface;
		}
		device.AddRef();
		deviceEx = (IDirect3DDevice9Ex*)device.Pointer;
		return NativeObject.Ok;
	}

	/// <summary>
	/// The stand-in's device is never lost.
	/// </summary>
	public int TestCooperativeLevel()
	{
		return NativeObject.Ok;
	}

	public int Reset(ref D3DPRESENT_PARAMETERS presentationParameters)
	{
		return this.Object.Reset(presentationParameters);
	}

	public int GetDeviceCaps(out D3DCAPS9 caps)
	{
		caps = Direct3DObject.Caps;
		return NativeObject.Ok;
	}

	public int GetViewport(out D3DVIEWPORT9 viewport)
	{
		viewport = this.Object.Viewport;
		return NativeObject.Ok;
	}

	public int Clear(uint count, D3DRECT* rects, uint flags, uint color, float z, uint stencil)
	{
		return count != 0 && rects == null ? NativeObject.InvalidCall : NativeObject.Ok;
	}

	public int SetRenderTarget(uint index, IDirect3DSurface9* surface)
	{
		return this.Object.SetRenderTarget(index, NativeObject.Of<SurfaceObject>(surface));
	}

	public int GetRenderTarget(uint index, out IDirect3DSurface9* surface)
	{
		var kept = this.Object.GetRenderTarget(index);
		surface = null;
		if (kept == null)
		{
			return NativeObject.NotAvailable;
		}
		kept.AddRef();
		surface = (IDirect3DSurface9*)kept.Pointer;
		return NativeObject.Ok;
	}

	public int SetStreamSource(uint stream, IDirect3DVertexBuffer9* buffer, uint offset, uint stride)
	{
		this.Object.SetStreamSource(stream, NativeObject.Of<BufferObject>(buffer), offset, stride);
		return NativeObject.Ok;
	}

	public int GetStreamSource(uint stream, out IDirect3DVertexBuffer9* buffer, out uint offset, out uint stride)
	{
		var kept = this.Object.GetStreamSource(stream);
		buffer = null;
		if (kept.Buffer != null)
		{
			kept.Buffer.AddRef();
			buffer = (IDirect3DVertexBuffer9*)kept.Buffer.Pointer;
		}
		offset = kept.Offset;
		stride = kept.Stride;
		return NativeObject.Ok;
	}

	public int SetClipPlane(uint index, float* plane)
	{
		return NativeObject.Ok;
	}

	public int SetRenderState(uint state, uint value)
	{
		return NativeObject.Ok;
	}

	public int SetIndices(IDirect3DIndexBuffer9* indices)
	{
		return NativeObject.Ok;
	}

	public int SetVertexDeclaration(IDirect3DVertexDeclaration9* declaration)
	{
		return NativeObject.Ok;
	}

	public int DrawPrimitive(uint primitiveType, uint startVertex, uint primitiveCount)
	{
		return NativeObject.Ok;
	}

	public int DrawIndexedPrimitive(uint primitiveType, int baseVertexIndex, uint minVertexIndex, uint numVertices, uint startIndex, uint primitiveCount)
	{
		return NativeObject.Ok;
	}

	public int CreateVertexBuffer(uint length, uint usage, uint fvf, uint pool, out IDirect3DVertexBuffer9* buffer, IntPtr* sharedHandle)
	{
		buffer = (IDirect3DVertexBuffer9*)new BufferObject(length, 100u, usage, pool).Pointer;
		return NativeObject.Ok;
	}

	public int CreateIndexBuffer(uint length, uint usage, uint format, uint pool, out IDirect3DIndexBuffer9* buffer, IntPtr* sharedHandle)
	{
		buffer = (IDirect3DIndexBuffer9*)new BufferObject(length, format, usage, pool).Pointer;
		return NativeObject.Ok;
	}

	/// <summary>
	/// A shared handle, when given, is kept as it is: the stand-in has no other device to share
	/// with.
	/// </summary>
	public int CreateTexture(uint width, uint height, uint levels, uint usage, uint format, uint pool, out IDirect3DTexture9* texture, IntPtr* sharedHandle)
	{
		texture = null;
		if (width == 0 || height == 0)
		{
			return NativeObject.InvalidCall;
		}
		texture = (IDirect3DTexture9*)new TextureObject(width, height, levels, usage, format).Pointer;
		return NativeObject.Ok;
	}

	public int CreateRenderTarget(uint width, uint height, uint format, uint multiSample, uint multiSampleQuality, int lockable, out IDirect3DSurface9* surface, IntPtr* sharedHandle)
	{
		return this.CreateSurface(width, height, format, out surface);
	}

	public int CreateOffscreenPlainSurface(uint width, uint height, uint format, uint pool, out IDirect3DSurface9* surface, IntPtr* sharedHandle)
	{
		return this.CreateSurface(width, height, format, out surface);
	}

	private int CreateSurface(uint width, uint height, uint format, out IDirect3DSurface9* surface)
	{
		surface = null;
		if (width == 0 || height == 0)
		{
			return NativeObject.InvalidCall;
		}
		surface = (IDirect3DSurface9*)new SurfaceObject(width, height, format).Pointer;
		return NativeObject.Ok;
	}

	public int CreateVertexDeclaration(D3DVERTEXELEMENT9* elements, out IDirect3DVertexDeclaration9* declaration)
	{
		declaration = (IDirect3DVertexDeclaration9*)new VertexDeclarationObject().Pointer;
		return NativeObject.Ok;
	}
}

public unsafe struct IDirect3DDevice9Ex
{
	private IntPtr handle;

	public int CheckDeviceState(IntPtr destinationWindow)
	{
		return NativeObject.Ok;
	}

	public int ResetEx(ref D3DPRESENT_PARAMETERS presentationParameters, D3DDISPLAYMODEEX* fullscreenDisplayMode)
	{
		if (fullscreenDisplayMode != null)
		{
			return NativeObject.InvalidCall;
		}
		return NativeObject.Of<DeviceObject>(this.handle).Reset(presentationParameters);
	}
}
