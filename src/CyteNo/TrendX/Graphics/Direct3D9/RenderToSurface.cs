/*
 * Wraps a native render-to-surface pointer and reports an estimated byte size to the garbage
 * collector as memory pressure, so collection timing accounts for the unmanaged memory. Either the
 * constructor or Initialize stores the pointer and size. Dispose uses the protected overload,
 * which sends both the explicit and the finalizer path to OnReleaseResource.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the ID3DXRenderToSurface interface.
    /// </summary>
    public sealed unsafe partial class RenderToSurface : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private ID3DXRenderToSurface* native;
        /// <summary>
        /// Holds the byte count passed to AddMemoryPressure; it stays 0 when no pressure was added.
        /// </summary>
        private int memoryPressure;

        internal unsafe ID3DXRenderToSurface* ComPointer { get { return native; } }


        internal unsafe void Initialize(ID3DXRenderToSurface* comPointer, int memoryPressure)
        {
            // Zero or negative amounts skip the call, because AddMemoryPressure rejects
            // non-positive values.
            if (memoryPressure > 0)
            {
                this.memoryPressure = memoryPressure;
                GC.AddMemoryPressure(memoryPressure);
            }
            this.native = comPointer;
        }

        internal unsafe RenderToSurface(ID3DXRenderToSurface* comPointer, int memoryPressure)
        {
            if (memoryPressure > 0)
            {
                this.memoryPressure = memoryPressure;
                GC.AddMemoryPressure(memoryPressure);
            }
            this.native = comPointer;
        }
        #endregion

        private void CleanupGPUResource()
        {
            this.OnReleaseResource();
        }

        /// <summary>
        /// Calculate the bytes of the surface.
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="Format"></param>
        /// <returns></returns>
        private static int CalcSurfaceBytes(uint Width, uint Height, Format Format)
        {
            int depth = FormatHelper.BitsPerPixel(Format);
            // Each row is rounded up to whole 32-bit words, and 1024 bytes are added. For example,
            // width 10 at 24 bits gives (240+31)/32 = 8 words, which is 32 bytes per row. Width
            // 100 at 32 bits and height 50 gives 100 words × 50 × 4 = 20000, plus 1024, which is
            // 21024.
            return ((((((int)Width) * depth) + 0x1f) / 0x20) * ((int)Height)) * (0x20 / 8) + 1024;
        }
        /// <summary>
        /// Protected method.
        /// </summary>
        #region Methods
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches release the same way, so a finalizer run and an explicit Dispose do
            // identical cleanup.
            if (disposing)
            {
                this.CleanupGPUResource();
            }
            else
            {
                this.CleanupGPUResource();
            }
        }
        #endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
