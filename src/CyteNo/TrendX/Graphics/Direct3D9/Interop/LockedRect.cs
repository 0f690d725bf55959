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
    }
}
