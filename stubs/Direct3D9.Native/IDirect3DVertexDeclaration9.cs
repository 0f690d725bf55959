// Stands in for the native interface IDirect3DVertexDeclaration9 (d3d9.h): a declaration is only
// bound and released.
using System;

internal sealed class VertexDeclarationObject : NativeObject
{
}

public unsafe struct IDirect3DVertexDeclaration9
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}
