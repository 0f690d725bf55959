using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public unsafe partial class Sprite
    {
        /// <summary>
        /// Releases the native object; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.nativeSprite != null)
            {
                this.nativeSprite->Release();
                this.nativeSprite = null;
            }
        }
    }
}
