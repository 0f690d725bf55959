// Stands in for the native interface IDirect3DVertexDeclaration9 (d3d9.h): it keeps its elements.
using System;

internal sealed class VertexDeclarationObject : NativeObject
{
	internal readonly D3DVERTEXELEMENT9[] Elements;

	internal VertexDeclarationObject(D3DVERTEXELEMENT9[] elements)
	{
		this.Elements = elements;
	}
}

public unsafe struct IDirect3DVertexDeclaration9
{
	private IntPtr handle;

	public uint Release()
	{
		return NativeObject.Of<NativeObject>(this.handle).Release();
	}
}
