namespace CyteNo.TrendX.Graphics.Direct3D9
{
    using System;
    using System.Security;
    using System.Runtime.ConstrainedExecution;
    public sealed partial class EffectPool : IDisposable
    {
        private unsafe ᝣ* nativePool;

        /// <summary>
        /// Stores the pointer without a null check; ComPointer returns this same value.
        /// </summary>
        internal unsafe EffectPool(ᝣ* pointer) { this.nativePool = pointer; }
        internal unsafe ᝣ* ComPointer { get { return this.nativePool; } }

        public void Dispose()
        {
            this.Dispose(true); GC.SuppressFinalize(this);
        }
    }
}
