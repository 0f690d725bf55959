using System;

namespace CyteNo.TrendX.Graphics.Direct3D9.Interop
{
    /// <summary>
    /// The pixels of a locked surface or texture level (D3DLOCKED_RECT), valid until it is
    /// unlocked.
    /// </summary>
    public struct LockedRect
    {
        internal LockedRect(IntPtr bits, int pitch)
        {
            this.Bits = bits;
            this.Pitch = pitch;
        }

        /// <summary>
        /// The first byte of the locked pixels.
        /// </summary>
        public IntPtr Bits { get; private set; }

        /// <summary>
        /// The number of bytes from one row of the locked pixels to the next.
        /// </summary>
        public int Pitch { get; private set; }

        /// <summary>
        /// Copies rows of rowBytes bytes, stride bytes apart in source, one to each locked row, since
        /// the pitch may differ from the stride.
        /// </summary>
        public void CopyRows(byte[] source, int stride, int rowBytes, int rows)
        {
            for (var row = 0; row < rows; row++)
            {
                System.Runtime.InteropServices.Marshal.Copy(source, row * stride, new IntPtr(this.Bits.ToInt64() + (long)row * this.Pitch), rowBytes);
            }
        }
    }
}
