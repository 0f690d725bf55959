using System;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// A hidden window that a device is made for when it only renders into surfaces.
    /// </summary>
    public sealed class Win32Window : IDisposable
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyWindow(IntPtr window);

        private Win32Window(IntPtr handle)
        {
            this.Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Creates a 1x1 pop-up window that is never shown.
        /// </summary>
        public static Win32Window CreateNullWindow()
        {
            // WS_POPUP; a STATIC window needs no class of its own.
            var handle = CreateWindowEx(0u, "STATIC", string.Empty, 0x80000000u, 0, 0, 1, 1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (handle == IntPtr.Zero)
            {
                throw new System.ComponentModel.Win32Exception();
            }
            return new Win32Window(handle);
        }

        internal static IntPtr HandleOf(Win32Window window)
        {
            return window == null ? IntPtr.Zero : window.Handle;
        }

        public void Dispose()
        {
            if (this.Handle != IntPtr.Zero)
            {
                DestroyWindow(this.Handle);
                this.Handle = IntPtr.Zero;
            }
        }
    }
}
