// Stands in for the native interfaces IDirect3DSurface9 and IDirect3DTexture9 (d3d9.h): a surface
// keeps its size, format and pixel bytes, which LockRect hands out until UnlockRect; a texture keeps
// one surface a mip level.
using System;
using System.Runtime.InteropServices;

internal sealed unsafe class SurfaceObject : NativeObject
{
	internal readonly uint Width;
	internal readonly uint Height;
	internal readonly uint Format;
	internal readonly int Pitch;
	internal readonly byte[] Bits;
	private GCHandle pin;

	internal SurfaceObject(uint width, uint height, uint format)
	{
		this.Width = width;
		this.Height = height;
		this.Format = format;
		// Rows are padded to whole 32-bit words.
		this.Pitch = (int)((width * BitsPerPixel(format) + 31u) / 32u * 4u);
		this.Bits = new byte[this.Pitch * height];
	}

	/// <summary>
	/// The size of a pixel of a D3DFORMAT, in bits; formats not named take 32.
	/// </summary>
	internal static uint BitsPerPixel(uint format)
	{
		switch (format)
		{
			case 20u: return 24u;                                    // R8G8B8
			case 23u: case 24u: case 25u: case 26u: return 16u;     // R5G6B5, X1R5G5B5, A1R5G5B5, A4R4G4B4
			case 28u: case 50u: return 8u;                           // A8, L8
			case 36u: case 113u: return 64u;                         // A16B16G16R16, A16B16G16R16F
			case 116u: return 128u;                                  // A32B32G32R32F
			case 70u: case 73u: case 80u: case 81u: return 16u;     // D16_LOCKABLE, D15S1, D16, L16
			default: return 32u;
		}
	}

	internal int LockRect(out D3DLOCKED_RECT locked, D3DRECT* rect)
	{
		locked = new D3DLOCKED_RECT();
		if (this.pin.IsAllocated)
		{
			return InvalidCall;
		}
		this.pin = GCHandle.Alloc(this.Bits, GCHandleType.Pinned);
		locked.Pitch = this.Pitch;
		locked.Bits = this.pin.AddrOfPinnedObject();
		if (rect != null)
		{
			locked.Bits += rect->Y1 * this.Pitch + (int)(rect->X1 * BitsPerPixel(this.Format) / 8u);
		}
		return Ok;
	}

	internal int UnlockRect()
	{
		if (!this.pin.IsAllocated)
		{
			return InvalidCall;
		}
		this.pin.Free();
		return Ok;
	}

	/// <summary>
	/// Copies the pixels of a rectangle of a surface of the same format into a rectangle of this
	/// one (whole surfaces where none is given), taking the nearest source pixel where the sizes
	/// differ: a stand-in does not filter.
	/// </summary>
	internal int CopyFrom(SurfaceObject source, D3DRECT* destinationRect, D3DRECT* sourceRect)
	{
		if (source.Format != this.Format)
		{
			return InvalidCall;
		}
		var destination = destinationRect != null ? *destinationRect : new D3DRECT { X2 = (int)this.Width, Y2 = (int)this.Height };
		var from = sourceRect != null ? *sourceRect : new D3DRECT { X2 = (int)source.Width, Y2 = (int)source.Height };
		var pixel = (int)(BitsPerPixel(this.Format) / 8u);
		int width = destination.X2 - destination.X1, height = destination.Y2 - destination.Y1;
		for (var y = 0; y < height; y++)
		{
			var sourceY = from.Y1 + y * (from.Y2 - from.Y1) / height;
			for (var x = 0; x < width; x++)
			{
				var sourceX = from.X1 + x * (from.X2 - from.X1) / width;
				Array.Copy(source.Bits, sourceY * source.Pitch + sourceX * pixel, this.Bits, (destination.Y1 + y) * this.Pitch + (destination.X1 + x) * pixel, pixel);
			}
		}
		return Ok;
	}
}

internal sealed class TextureObject : NativeObject
{
	internal readonly SurfaceObject[] Levels;

	/// <summary>
	/// Levels 0 asks for the whole chain down to 1x1; a texture that generates its own mip maps
	/// (D3DUSAGE_AUTOGENMIPMAP, 0x400) shows only its top level.
	/// </summary>
	internal TextureObject(uint width, uint height, uint levels, uint usage, uint format)
	{
		var chain = 1u;
		while ((width >> (int)chain) > 0 || (height >> (int)chain) > 0)
		{
			chain++;
		}
		var count = (usage & 0x400u) != 0 ? 1u : levels == 0 ? chain : Math.Min(levels, chain);
		this.Levels = new SurfaceObject[count];
		for (var i = 0; i < count; i++)
		{
			this.Levels[i] = new SurfaceObject(Math.Max(width >> i, 1u), Math.Max(height >> i, 1u), format);
		}
	}

	protected override void OnFinalRelease()
	{
		foreach (var level in this.Levels)
		{
			level.Release();
		}
	}
}

public unsafe struct IDirect3DSurface9
{
	private IntPtr handle;

	public int LockRect(out D3DLOCKED_RECT locked, D3DRECT* rect, uint flags)
	{
		return NativeObject.Of<SurfaceObject>(this.handle).LockRect(out locked, rect);
	}

	public int UnlockRect()
	{
		return NativeObject.Of<SurfaceObject>(this.handle).UnlockRect();
	}
}

public unsafe struct IDirect3DTexture9
{
	private IntPtr handle;

	private TextureObject Object
	{
		get { return NativeObject.Of<TextureObject>(this.handle); }
	}

	public int GetSurfaceLevel(uint level, out IDirect3DSurface9* surface)
	{
		surface = null;
		var levels = this.Object.Levels;
		if (level >= levels.Length)
		{
			return NativeObject.InvalidCall;
		}
		levels[level].AddRef();
		surface = (IDirect3DSurface9*)levels[level].Pointer;
		return NativeObject.Ok;
	}

	public int LockRect(uint level, out D3DLOCKED_RECT locked, D3DRECT* rect, uint flags)
	{
		var levels = this.Object.Levels;
		if (level >= levels.Length)
		{
			locked = new D3DLOCKED_RECT();
			return NativeObject.InvalidCall;
		}
		return levels[level].LockRect(out locked, rect);
	}

	public int UnlockRect(uint level)
	{
		var levels = this.Object.Levels;
		return level < levels.Length ? levels[level].UnlockRect() : NativeObject.InvalidCall;
	}
}
