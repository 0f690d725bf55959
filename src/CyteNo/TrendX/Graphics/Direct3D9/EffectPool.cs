/*
 * Wraps a native Direct3D effect pool pointer so managed code can hold it, pass it back to native
 * calls, and dispose of it.
 */
namespace CyteNo.TrendX.Graphics.Direct3D9
{
    using System;
    using System.Security;
    using System.Runtime.ConstrainedExecution;
    public sealed partial class EffectPool : IDisposable
    {
        private unsafe ID3DXEffectPool* nativePool;

        /// <summary>
        /// Stores the pointer as given, with no null check.
        /// </summary>
        internal unsafe EffectPool(ID3DXEffectPool* pointer) { this.nativePool = pointer; }
        internal unsafe ID3DXEffectPool* ComPointer { get { return this.nativePool; } }

        public void Dispose()
        {
            // SuppressFinalize keeps the runtime from finalizing this object after it has been
            // disposed explicitly.
            this.Dispose(true); GC.SuppressFinalize(this);
        }
    }
}
