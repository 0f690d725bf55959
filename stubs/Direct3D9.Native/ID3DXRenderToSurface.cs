// Stands in for the native interface ID3DXRenderToSurface (d3dx9core.h): between BeginScene and
// EndScene the device's render target 0 and viewport are the surface and viewport given, as D3DX
// sets them; nothing is drawn.
using System;

internal sealed class RenderToSurfaceObject : NativeObject
{
	internal readonly DeviceObject Device;
	internal readonly uint Width;
	internal readonly uint Height;
	internal SurfaceObject Target;
	private SurfaceObject savedTarget;
	private D3DVIEWPORT9 savedViewport;

	internal RenderToSurfaceObject(DeviceObject device, uint width, uint height)
	{
		device.AddRef();
		this.Device = device;
		this.Width = width;
		this.Height = height;
	}

	internal int BeginScene(SurfaceObject surface, D3DVIEWPORT9 viewport)
	{
		if (this.Target != null || surface == null)
		{
			return InvalidCall;
		}
		Exchange(ref this.savedTarget, this.Device.GetRenderTarget(0));
		this.savedViewport = this.Device.Viewport;
		Exchange(ref this.Target, surface);
		this.Device.SetRenderTarget(0, surface);
		this.Device.Viewport = viewport;
		return Ok;
	}

	internal int EndScene()
	{
		if (this.Target == null)
		{
			return InvalidCall;
		}
		this.Device.SetRenderTarget(0, this.savedTarget);
		this.Device.Viewport = this.savedViewport;
		Exchange(ref this.savedTarget, null);
		Exchange(ref this.Target, null);
		return Ok;
	}

	protected override void OnFinalRelease()
	{
		if (this.Target != null)
		{
			this.EndScene();
		}
		this.Device.Release();
	}
}

public unsafe struct ID3DXRenderToSurface
{
	private IntPtr handle;

	private RenderToSurfaceObject Object
	{
		get { return NativeObject.Of<RenderToSurfaceObject>(this.handle); }
	}

	public uint Release()
	{
		return this.Object.Release();
	}

	public int BeginScene(IDirect3DSurface9* surface, D3DVIEWPORT9* viewport)
	{
		var target = NativeObject.Of<SurfaceObject>(surface);
		var area = viewport != null ? *viewport : new D3DVIEWPORT9 { Width = this.Object.Width, Height = this.Object.Height, MaxZ = 1f };
		return this.Object.BeginScene(target, area);
	}

	public int EndScene(uint mipFilter)
	{
		return this.Object.EndScene();
	}
}
