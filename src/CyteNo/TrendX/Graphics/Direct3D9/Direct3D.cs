using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3D9 interface.
    /// </summary>
    public unsafe partial class Direct3D : IDisposable
    {
        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private IDirect3D9* native;
        private bool freeOnRelease;

        internal unsafe IDirect3D9* ComPointer { get{ return native; } }

        /// <summary>
        /// Creates an instance of this inteface
        /// </summary>
        /// <returns></returns>
        public static unsafe Direct3D Create()
        {
            // Direct3DCreate9 signals failure with a null pointer rather than an HRESULT, hence
            // the explicit check.
            IDirect3D9* native = Direct3D9NativeMethods.Direct3DCreate9(32u);
            if (native == null)
            {
                throw new Direct3DException();
            }
            else
            {
                // Objects made by Create always get freeOnRelease set to true.
                return new Direct3D(native, true);
            }
        }
      
        internal unsafe Direct3D(IDirect3D9* comPointer, bool freeOnRelease)
        {
            this.native = comPointer;
            this.freeOnRelease = freeOnRelease;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Access the default LibraryColor adapter.
        /// </summary>
        public Adapter DefaultAdapter
        {
            // A new Adapter is built on every read. Ordinal 0 is the default adapter.
            get { return new Adapter(this, 0u); }
        }


        /// <summary>
        /// Access the adapter collection object.
        /// </summary>
        public AdapterCollection Adapters
        {
            get 
            {
                // Built on first read and reused. adapters is public, so outside code can replace
                // or clear it, and a null value is rebuilt on the next read.
                if (adapters == null)
                {
                    adapters = new AdapterCollection(this);
                }
                return adapters;
            }
        }
        #endregion

        public AdapterCollection adapters;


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
