namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Managed wrapper for the IDirect3D9Ex interface.
    /// </summary>
    public sealed unsafe class Direct3DEx : Direct3D
    {
        private Direct3DEx(IDirect3D9Ex* comPointer)
            : base((IDirect3D9*)comPointer, true)
        {
        }

        internal IDirect3D9Ex* ComPointerEx
        {
            get { return (IDirect3D9Ex*)this.ComPointer; }
        }

        /// <summary>
        /// Creates Direct3D 9Ex (Direct3DCreate9Ex); throws where the system has none.
        /// </summary>
        public static new Direct3DEx Create()
        {
            IDirect3D9Ex* native;
            Direct3DException.Check(Direct3D9NativeMethods.Direct3DCreate9Ex(32u, out native));
            return new Direct3DEx(native);
        }

        /// <summary>
        /// Creates Direct3D 9Ex where the system has it, else plain Direct3D 9.
        /// </summary>
        public static Direct3D CreateSuitable()
        {
            try
            {
                return Create();
            }
            catch (Direct3DException)
            {
                return Direct3D.Create();
            }
        }
    }
}
