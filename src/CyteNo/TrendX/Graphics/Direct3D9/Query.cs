using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DQuery9 interface.
    /// </summary>
    public sealed unsafe partial class Query : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private IDirect3DQuery9* native;

        internal unsafe IDirect3DQuery9* ComPointer { get { return native; } }


        /// <summary>
        /// Swaps in a new pointer. The old one is neither released nor checked.
        /// </summary>
        private unsafe void Initialize(IDirect3DQuery9* comPointer)
        {
            this.native = comPointer;
        }

        /// <summary>
        /// Stores the pointer without checking it for null.
        /// </summary>
        internal unsafe Query(IDirect3DQuery9* comPointer)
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
            // Finalization is suppressed once Dispose(true) has run.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
