/*
 * Owns a GDI object handle and frees it with DeleteObject when disposed or finalized. Zero and -1
 * are treated as invalid, and no delete is attempted for them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

using Microsoft.Win32.SafeHandles;

namespace CyteNo.TrendX.Graphics.Gdi
{
    /// <summary>
    /// Represents the <see cref="SafeHandle" /> wrapping GDI object.
    /// </summary>
    public sealed class SafeGdiObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hGdiObj);

        /// <summary>
        /// Takes ownership of the given handle, so callers must not delete it themselves.
        /// </summary>
        public SafeGdiObjectHandle(IntPtr handle)
            : base(true)
        {
            SetHandle(handle);
        }

        #region Property

        /// <summary>
        /// Returns the raw handle without adding a reference, so it stays valid only until
        /// disposal.
        /// </summary>
        public IntPtr Handle
        {
            get { return handle; }
        }

        #endregion

        #region Override

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        { return DeleteObject(handle); }

        #endregion
    }
}
