using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DResource9 interface.
    /// </summary>
    public unsafe abstract partial class Resource : IDisposable
    {
        /// <summary>
        /// Both disposal paths route here, so the release logic lives in OnReleaseResource.
        /// </summary>
        private void CleanupGPUResource()
        {
            this.OnReleaseResource();
        }

        /// <summary>
        /// Not wrapped.
        /// </summary>
        #region Internal Stuff
        private IDirect3DResource9* native;
        private int memoryPressure;

        internal unsafe IDirect3DResource9* ComPointer { get { return native; } }
        /// <summary>
        /// Initializes a new instance of the <see cref="Resource"/>.
        /// </summary>
        /// <param name="comPointer">The COM pointer.</param>
        /// <param name="memoryPressure">The memory pressure.</param>
        protected unsafe Resource(IDirect3DResource9* comPointer, int memoryPressure)
        {
            // Only positive amounts are reported to the GC and remembered. Zero or negative leaves
            // memoryPressure at 0.
            if (memoryPressure > 0)
            {
                this.memoryPressure = memoryPressure;
                GC.AddMemoryPressure(memoryPressure);
            }
            this.native = comPointer;
        }
        /// <summary>
        /// For subclasses that call Initialize later. native stays null until then.
        /// </summary>
        protected Resource()
        {

        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="comPointer">The COM pointer.</param>
        /// <param name="memoryPressure">The memory pressure.</param>
        protected unsafe void Initialize(IDirect3DResource9* comPointer, int memoryPressure)
        {
            // Calling this again adds the pressure a second time and replaces the pointer.
            if (memoryPressure > 0)
            {
                this.memoryPressure = memoryPressure;
                GC.AddMemoryPressure(memoryPressure);
            }
            this.native = comPointer;
        }
        #endregion

        /// <summary>
        /// Returns the direct pointer to an instance of the native resource.
        /// </summary>
        #region Properties
        public unsafe IntPtr Pointer
        {
            // Wraps the raw address only and adds no reference. The value is good only while this
            // resource holds the native object.
            get { return new IntPtr(this.native); }
        }
        #endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">If true, it is called from Dispose: otherwise, from the finalizer.</param>
        #region Dispose
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {

            // Both branches do the same, so cleanup runs whether called from Dispose or from the
            // finalizer.
            if (disposing)
            {
                this.CleanupGPUResource();
            }
            else
            {
                this.CleanupGPUResource();
            }

        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
