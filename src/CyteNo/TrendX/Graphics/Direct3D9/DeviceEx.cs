namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3DDevice9Ex interface.
    /// </summary>
    public unsafe class DeviceEx : Device
    {
        /// <summary>
        /// Creates a Direct3D 9Ex device on an adapter (IDirect3D9Ex::CreateDeviceEx);
        /// fullscreenDisplayMode is null for a windowed device.
        /// </summary>
        public DeviceEx(Direct3DEx direct3D, Adapter adapter, DeviceType deviceType, Win32Window focusWindow, CreateFlags createFlags, PresentationParameters presentationParameters, DisplayModeEx fullscreenDisplayMode = null)
        {
            var parameters = presentationParameters.ToNative();
            var mode = fullscreenDisplayMode == null ? new D3DDISPLAYMODEEX() : fullscreenDisplayMode.ToNative();
            IDirect3DDevice9Ex* device;
            Direct3DException.Check(direct3D.ComPointerEx->CreateDeviceEx(adapter.Ordinal, (uint)deviceType, Win32Window.HandleOf(focusWindow), (uint)createFlags, ref parameters, fullscreenDisplayMode == null ? null : &mode, out device));
            this.Initialize((IDirect3DDevice9*)device, true);
        }

        internal DeviceEx(IDirect3DDevice9Ex* comPointer, bool freeOnRelease)
            : base((IDirect3DDevice9*)comPointer, freeOnRelease)
        {
        }

        private IDirect3DDevice9Ex* ComPointerEx
        {
            get { return (IDirect3DDevice9Ex*)this.ComPointer; }
        }

        /// <summary>
        /// Throws a <see cref="Direct3DException"/> with the device's state when it is lost or
        /// can't present to the window.
        /// </summary>
        public void CheckDeviceState(Win32Window destinationWindow)
        {
            Direct3DException.Check(this.ComPointerEx->CheckDeviceState(Win32Window.HandleOf(destinationWindow)));
        }

        public void ResetEx(PresentationParameters presentationParameters)
        {
            var parameters = presentationParameters.ToNative();
            Direct3DException.Check(this.ComPointerEx->ResetEx(ref parameters, null));
        }
    }
}
