using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public unsafe partial class Direct3D
    {
        /// <summary>
        /// Releases the native object where this wrapper owns it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.native != null)
            {
                if (this.freeOnRelease)
                {
                    this.native->Release();
                }
                this.native = null;
            }
        }
    }
}
