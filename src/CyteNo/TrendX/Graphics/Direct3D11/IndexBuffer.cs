using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.Graphics.Direct3D11
{
    /// <summary>An index buffer of 16-bit (ushort) or 32-bit (uint) indices.</summary>
    public sealed class IndexBuffer<T> : RawIndexBuffer where T : struct
    {
        public IndexBuffer(D3DDevice device, T[] data)
            :
            base(device, typeof(T) == typeof(ushort) ? Format.R16UInt : Format.R32UInt,
            (uint)Marshal.SizeOf(typeof(T)), data)
        {
        }
    }
}
