namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The display mode of a full-screen Direct3D 9Ex device (D3DDISPLAYMODEEX); windowed devices
    /// have none.
    /// </summary>
    public sealed class DisplayModeEx
    {
        public uint Width;
        public uint Height;
        public uint RefreshRate;
        public Format Format;

        internal D3DDISPLAYMODEEX ToNative()
        {
            return new D3DDISPLAYMODEEX { Width = this.Width, Height = this.Height, RefreshRate = this.RefreshRate, Format = (uint)this.Format };
        }
    }
}
