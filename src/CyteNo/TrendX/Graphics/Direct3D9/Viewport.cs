namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The area of a render target that is drawn to, and its depth range (D3DVIEWPORT9).
    /// </summary>
    public struct Viewport
    {
        public uint X;
        public uint Y;
        public uint Width;
        public uint Height;
        public float MinZ;
        public float MaxZ;

        internal Viewport(D3DVIEWPORT9 native)
        {
            this.X = native.X;
            this.Y = native.Y;
            this.Width = native.Width;
            this.Height = native.Height;
            this.MinZ = native.MinZ;
            this.MaxZ = native.MaxZ;
        }

        internal D3DVIEWPORT9 ToNative()
        {
            return new D3DVIEWPORT9 { X = this.X, Y = this.Y, Width = this.Width, Height = this.Height, MinZ = this.MinZ, MaxZ = this.MaxZ };
        }
    }
}
