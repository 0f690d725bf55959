using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public sealed unsafe partial class StateBlock
    {
        /// <summary>
        /// Releases the native object; a second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.native != null)
            {
                this.native->Release();
                this.native = null;
            }
        }
    }
}
