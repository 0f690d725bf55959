using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DStateBlock9 interface.
    /// </summary>
    public sealed unsafe partial class StateBlock : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private IDirect3DStateBlock9* native;

        internal unsafe IDirect3DStateBlock9* ComPointer { get { return native; } }

        /// <summary>
        /// Replaces the stored pointer without releasing any previous one.
        /// </summary>
        private unsafe void Initialize(IDirect3DStateBlock9* comPointer)
        {
            this.native = comPointer;
        }

        /// <summary>
        /// Takes the pointer as is. No reference count change happens here.
        /// </summary>
        internal unsafe StateBlock(IDirect3DStateBlock9* comPointer)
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
            // Finalization is suppressed because Dispose(true) already did the cleanup.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
