/*
 * Owns a Win32 device context and releases it with the call that matches how it was obtained. Each
 * factory records its origin, and for GetDC it also records the window. ReleaseHandle uses these
 * to choose DeleteDC or ReleaseDC. A zero handle counts as invalid, so ReleaseHandle is not run
 * for a failed acquisition.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

using Microsoft.Win32.SafeHandles;

namespace CyteNo.TrendX.Graphics.Gdi
{
    /// <summary>
    /// Represents the <see cref="SafeHandle" /> wrapping device context.
    /// </summary>
    public sealed class SafeDCHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        private static extern IntPtr NativeCreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr NativeGetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        private enum Method
        { 
            CreateCompatibleDC,
            GetDC,
        }

        /// <summary>
        /// Chooses the release call; it must match the factory used, because a DC from GetDC has to
        /// be released with its window.
        /// </summary>
        private readonly Method _method;
        /// <summary>
        /// Window passed to ReleaseDC; zero for compatible DCs, which do not use it.
        /// </summary>
        private readonly IntPtr _parentHWnd;

        /// <summary>
        /// Passing true makes this object own the handle, so disposing or finalizing it frees the
        /// DC.
        /// </summary>
        private SafeDCHandle(IntPtr handle, Method method, IntPtr parentHWnd)
            : base(true)
        {
            SetHandle(handle);
            _method = method;
            _parentHWnd = parentHWnd;
        }

        #region Property

        /// <summary>
        /// Returns the raw handle without adding a reference, so the value is only usable while
        /// this object is not disposed.
        /// </summary>
        public IntPtr Handle
        {
            get { return handle; }
        }

        #endregion

        public static SafeDCHandle CreateCompatibleDC(IntPtr hdc)
        {
            var handle = NativeCreateCompatibleDC(hdc);
            return new SafeDCHandle(handle, Method.CreateCompatibleDC, IntPtr.Zero);
        }

        public static SafeDCHandle GetDC(IntPtr hWnd)
        {
            var handle = NativeGetDC(hWnd);
            return new SafeDCHandle(handle, Method.GetDC, hWnd);
        }

        #region Override

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            switch (_method)
            {
                case SafeDCHandle.Method.CreateCompatibleDC:
                    return DeleteDC(handle);
                case SafeDCHandle.Method.GetDC:
                    // ReleaseDC returns 1 when the DC was released and 0 otherwise, so nonzero is
                    // treated as success.
                    return ReleaseDC(_parentHWnd, handle) != 0;
                default:
                    // Returning false reports that the release failed.
                    return false;
            }
        }

        #endregion
    }
}
