// Stands in for the native Direct3D 9 and D3DX 9 structures (d3d9types.h, d3d9caps.h, d3dx9effect.h)
// that the interfaces of this stand-in take and give: only the fields that the wrappers use.
using System;

public struct D3DPRESENT_PARAMETERS
{
	public uint BackBufferWidth;
	public uint BackBufferHeight;
	public uint BackBufferFormat;
	public uint SwapEffect;
	public int Windowed;
}

public struct D3DDISPLAYMODEEX
{
	public uint Width;
	public uint Height;
	public uint RefreshRate;
	public uint Format;
}

public struct D3DVIEWPORT9
{
	public uint X;
	public uint Y;
	public uint Width;
	public uint Height;
	public float MinZ;
	public float MaxZ;
}

public struct D3DCAPS9
{
	public uint DevCaps;
	public uint TextureCaps;
	public uint MaxVertexIndex;
}

public struct D3DADAPTER_IDENTIFIER9
{
	public string Description;
}

public struct D3DLOCKED_RECT
{
	public int Pitch;
	public IntPtr Bits;
}

public struct D3DVERTEXBUFFER_DESC
{
	public uint Format;
	public uint Usage;
	public uint Pool;
	public uint Size;
}

public struct D3DVERTEXELEMENT9
{
	public ushort Stream;
	public ushort Offset;
	public byte Type;
	public byte Method;
	public byte Usage;
	public byte UsageIndex;
}

public struct D3DRECT
{
	public int X1;
	public int Y1;
	public int X2;
	public int Y2;
}

public struct D3DXTECHNIQUE_DESC
{
	public uint Passes;
}
