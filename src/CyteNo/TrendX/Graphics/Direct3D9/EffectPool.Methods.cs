using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public sealed unsafe partial class EffectPool
    {
        /// <summary>
        /// Releases the native object; a second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.nativePool != null)
            {
                this.nativePool->Release();
                this.nativePool = null;
            }
        }
    }
}
