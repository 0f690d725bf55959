namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What a device can do (D3DCAPS9).
    /// </summary>
    public struct Caps
    {
        internal Caps(D3DCAPS9 native)
        {
            this.DeviceCaps = (DeviceCaps)native.DevCaps;
            this.TextureCaps = (TextureCaps)native.TextureCaps;
            this.MaxVertexIndex = native.MaxVertexIndex;
        }

        public DeviceCaps DeviceCaps { get; private set; }

        public TextureCaps TextureCaps { get; private set; }

        /// <summary>
        /// The largest vertex index that indexed drawing takes.
        /// </summary>
        public uint MaxVertexIndex { get; private set; }
    }
}
