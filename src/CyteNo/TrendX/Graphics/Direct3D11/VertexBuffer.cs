/*
 * Typed form of RawVertexBuffer that takes the item size from T's marshalled size, so a 12-byte
 * struct with dataLength 100 gives a 1200-byte buffer; both constructors only forward to the base.
 */
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    public sealed class VertexBuffer<T> : RawVertexBuffer where T : struct
    {
        public VertexBuffer(D3DDevice device, uint dataLength, bool isDynamic,
            bool optimizesForCpu)
            :
            base(device, (uint)Marshal.SizeOf(typeof(T)), dataLength, isDynamic,
            optimizesForCpu)
        {
        }
        public VertexBuffer(D3DDevice device, T[] data)
            :
            base(device, (uint)Marshal.SizeOf(typeof(T)), data)
        {
        }
    }
}
