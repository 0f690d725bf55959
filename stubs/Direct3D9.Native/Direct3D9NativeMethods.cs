// Stands in for the functions that d3d9.dll and d3dx9_*.dll export (Direct3DCreate9,
// Direct3DCreate9Ex, D3DXCreateEffect, D3DXCreateTextureFromFileInMemory,
// D3DXLoadSurfaceFromSurface, D3DXCreateRenderToSurface). A stand-in, not a device: see the
// interfaces beside it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

public static unsafe class Direct3D9NativeMethods
{
	public static IDirect3D9* Direct3DCreate9(uint sdkVersion)
	{
		return (IDirect3D9*)new Direct3DObject(false).Pointer;
	}

	public static int Direct3DCreate9Ex(uint sdkVersion, out IDirect3D9Ex* direct3D)
	{
		direct3D = (IDirect3D9Ex*)new Direct3DObject(true).Pointer;
		return NativeObject.Ok;
	}

	/// <summary>
	/// The stand-in compiles nothing and reports no errors.
	/// </summary>
	public static int D3DXCreateEffect(IDirect3DDevice9* device, void* data, uint length, IntPtr defines, IntPtr include, uint flags, ID3DXEffectPool* pool, out ID3DXEffect* effect, out ID3DXBuffer* errors)
	{
		effect = null;
		errors = null;
		if (device == null || data == null || length == 0)
		{
			return NativeObject.InvalidCall;
		}
		effect = (ID3DXEffect*)new EffectObject().Pointer;
		return NativeObject.Ok;
	}

	/// <summary>
	/// Decodes an image file (BMP, PNG, JPEG, GIF, TIFF) through System.Drawing into a one-level
	/// A8R8G8B8 texture.
	/// </summary>
	public static int D3DXCreateTextureFromFileInMemory(IDirect3DDevice9* device, void* data, uint length, out IDirect3DTexture9* texture)
	{
		texture = null;
		if (device == null || data == null || length == 0)
		{
			return NativeObject.InvalidCall;
		}
		Bitmap bitmap;
		try
		{
			bitmap = new Bitmap(new UnmanagedMemoryStream((byte*)data, length));
		}
		catch (ArgumentException)
		{
			return NativeObject.InvalidCall;
		}
		using (bitmap)
		{
			var created = new TextureObject((uint)bitmap.Width, (uint)bitmap.Height, 1u, 0u, 21u);
			var level = created.Levels[0];
			var bits = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (var y = 0; y < bitmap.Height; y++)
			{
				Marshal.Copy(bits.Scan0 + y * bits.Stride, level.Bits, y * level.Pitch, bitmap.Width * 4);
			}
			bitmap.UnlockBits(bits);
			texture = (IDirect3DTexture9*)created.Pointer;
		}
		return NativeObject.Ok;
	}

	/// <summary>
	/// Palettes and the color key are not used: see <see cref="SurfaceObject.CopyFrom"/>.
	/// </summary>
	public static int D3DXLoadSurfaceFromSurface(IDirect3DSurface9* destination, uint* destinationPalette, D3DRECT* destinationRect, IDirect3DSurface9* source, uint* sourcePalette, D3DRECT* sourceRect, uint filter, uint colorKey)
	{
		if (destination == null || source == null)
		{
			return NativeObject.InvalidCall;
		}
		return NativeObject.Of<SurfaceObject>(destination).CopyFrom(NativeObject.Of<SurfaceObject>(source), destinationRect, sourceRect);
	}

	public static int D3DXCreateRenderToSurface(IDirect3DDevice9* device, uint width, uint height, uint format, int depthStencil, uint depthStencilFormat, out ID3DXRenderToSurface* renderToSurface)
	{
		renderToSurface = null;
		if (device == null || width == 0 || height == 0)
		{
			return NativeObject.InvalidCall;
		}
		var created = new RenderToSurfaceObject(NativeObject.Of<DeviceObject>(device), width, height);
		renderToSurface = (ID3DXRenderToSurface*)created.Pointer;
		return NativeObject.Ok;
	}
}
