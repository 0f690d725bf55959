using System;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DVertexBuffer9 interface.
    /// </summary>
    public sealed unsafe class VertexBuffer : Resource
    {
        internal VertexBuffer(IDirect3DVertexBuffer9* comPointer, int memoryPressure)
            : base((IDirect3DResource9*)comPointer, memoryPressure)
        {
        }

        private IDirect3DVertexBuffer9* Native
        {
            get { return (IDirect3DVertexBuffer9*)this.ComPointer; }
        }

        /// <summary>
        /// Creates a vertex buffer holding the vertices, one T each.
        /// </summary>
        public static VertexBuffer Create<T>(Device device, T[] data, Usage usage, Pool pool) where T : struct
        {
            var length = (uint)(Marshal.SizeOf(typeof(T)) * data.Length);
            IDirect3DVertexBuffer9* native;
            Direct3DException.Check(device.ComPointer->CreateVertexBuffer(length, (uint)usage, 0u, (uint)device.GetPoolEx(pool), out native, null));
            var buffer = new VertexBuffer(native, (int)length);
            IntPtr bits;
            Direct3DException.Check(native->Lock(0u, length, out bits, 0u));
            try
            {
                CopyTo(data, bits, length);
            }
            finally
            {
                native->Unlock();
            }
            return buffer;
        }

        public VertexBufferDescription Description
        {
            get
            {
                D3DVERTEXBUFFER_DESC description;
                Direct3DException.Check(this.Native->GetDesc(out description));
                return new VertexBufferDescription(description.Size);
            }
        }
    }
}
