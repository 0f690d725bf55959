using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the ID3DXBuffer interface.
    /// </summary>
    public unsafe partial class Buffer : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private ID3DXBuffer* native;

        internal unsafe ID3DXBuffer* ComPointer { get { return native; } }
        /// <summary>
        /// Wraps the given pointer and adds no reference of its own.
        /// </summary>
        internal unsafe Buffer(ID3DXBuffer* comPointer)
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
            // Releases through Dispose(true), then drops the finalizer because the work is already
            // done.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
