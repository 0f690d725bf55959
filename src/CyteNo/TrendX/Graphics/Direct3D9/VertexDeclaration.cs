/*
 * Holds a native vertex declaration pointer for internal access. Dispose runs the disposing
 * cleanup path, then suppresses finalization.
 */
using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    public sealed unsafe partial class VertexDeclaration : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private IDirect3DVertexDeclaration9* native;

        internal unsafe IDirect3DVertexDeclaration9* ComPointer { get { return native; } }
        internal unsafe VertexDeclaration(IDirect3DVertexDeclaration9* comPointer)
        {
            // The pointer is stored unchanged, with no null check.
            this.native = comPointer;
        }
        #endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
