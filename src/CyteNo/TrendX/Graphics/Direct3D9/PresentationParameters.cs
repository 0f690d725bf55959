namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How a device presents what it draws (D3DPRESENT_PARAMETERS).
    /// </summary>
    public sealed class PresentationParameters
    {
        public bool IsWindowed;
        public Format BackBufferFormat;
        public uint BackBufferWidth;
        public uint BackBufferHeight;
        public SwapEffect SwapEffect;

        internal D3DPRESENT_PARAMETERS ToNative()
        {
            return new D3DPRESENT_PARAMETERS
            {
                Windowed = this.IsWindowed ? 1 : 0,
                BackBufferFormat = (uint)this.BackBufferFormat,
                BackBufferWidth = this.BackBufferWidth,
                BackBufferHeight = this.BackBufferHeight,
                SwapEffect = (uint)this.SwapEffect,
            };
        }
    }
}
