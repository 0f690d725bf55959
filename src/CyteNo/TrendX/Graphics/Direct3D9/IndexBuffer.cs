using System;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DIndexBuffer9 interface.
    /// </summary>
    public sealed unsafe class IndexBuffer : Resource
    {
        private IndexBuffer(IDirect3DIndexBuffer9* comPointer, int memoryPressure)
            : base((IDirect3DResource9*)comPointer, memoryPressure)
        {
        }

        /// <summary>
        /// Creates an index buffer holding the indices: 16-bit ones for a two-byte T (ushort),
        /// 32-bit ones otherwise (uint).
        /// </summary>
        public static IndexBuffer Create<T>(Device device, T[] data, Usage usage, Pool pool) where T : struct
        {
            var size = Marshal.SizeOf(typeof(T));
            var length = (uint)(size * data.Length);
            var format = size == 2 ? Format.Index16 : Format.Index32;
            IDirect3DIndexBuffer9* native;
            Direct3DException.Check(device.ComPointer->CreateIndexBuffer(length, (uint)usage, (uint)format, (uint)device.GetPoolEx(pool), out native, null));
            var buffer = new IndexBuffer(native, (int)length);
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
    }
}
