using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public unsafe partial class Buffer
    {
        /// <summary>
        /// Releases the native object; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.native != null)
            {
                this.native->Release();
                this.native = null;
            }
        }
    }
}
