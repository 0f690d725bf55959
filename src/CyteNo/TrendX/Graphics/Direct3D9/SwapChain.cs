using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DSwapChain9 interface.
    /// </summary>
    public sealed unsafe partial class SwapChain : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private IDirect3DSwapChain9* native;

        internal unsafe IDirect3DSwapChain9* ComPointer { get { return native; } }
        /// <summary>
        /// Takes the native swap chain pointer as given. Nothing is validated, so a null pointer is
        /// stored unchanged.
        /// </summary>
        internal unsafe SwapChain(IDirect3DSwapChain9* comPointer)
        {
            this.native = comPointer;
        }
        #endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        #region Dispose
        public void Dispose()
        {
            // After Dispose(true) the finalizer is not needed, so it is suppressed.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
