using System;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public unsafe abstract partial class Resource
    {
        ~Resource()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Releases the native resource and gives back the memory pressure reported for it; a
        /// second call does nothing.
        /// </summary>
        private void OnReleaseResource()
        {
            if (this.native != null)
            {
                this.native->Release();
                this.native = null;
            }
            if (this.memoryPressure > 0)
            {
                GC.RemoveMemoryPressure(this.memoryPressure);
                this.memoryPressure = 0;
            }
        }

        /// <summary>
        /// Copies the bytes of an array of blittable values to locked memory.
        /// </summary>
        internal static void CopyTo<T>(T[] data, IntPtr destination, uint bytes) where T : struct
        {
            var pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                System.Buffer.MemoryCopy((void*)pin.AddrOfPinnedObject(), (void*)destination, bytes, bytes);
            }
            finally
            {
                pin.Free();
            }
        }
    }
}
