using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public sealed unsafe partial class VertexDeclaration
    {
        /// <summary>
        /// Creates a declaration of the vertex elements (IDirect3DDevice9::CreateVertexDeclaration);
        /// the end mark is added here.
        /// </summary>
        public VertexDeclaration(Device device, VertexElement[] elements)
            : this(Create(device, elements))
        {
        }

        private static IDirect3DVertexDeclaration9* Create(Device device, VertexElement[] elements)
        {
            var native = new D3DVERTEXELEMENT9[elements.Length + 1];
            for (var i = 0; i < elements.Length; i++)
            {
                native[i] = elements[i].ToNative();
            }
            // D3DDECL_END: stream 0xFF, type D3DDECLTYPE_UNUSED.
            native[elements.Length] = new D3DVERTEXELEMENT9 { Stream = 0xFF, Type = 17 };
            IDirect3DVertexDeclaration9* declaration;
            fixed (D3DVERTEXELEMENT9* first = native)
            {
                Direct3DException.Check(device.ComPointer->CreateVertexDeclaration(first, out declaration));
            }
            return declaration;
        }

        /// <summary>
        /// Releases the native object; a second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.native != null)
            {
                this.native->Release();
                this.native = null;
            }
        }
    }
}
