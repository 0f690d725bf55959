namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// A colour of four single-precision channels from 0 to 1 as a device takes it
    /// (D3DCOLORVALUE).
    /// </summary>
    public struct Color
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public Color(float r, float g, float b, float a)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        /// <summary>
        /// Unpacks an ARGB colour: alpha in the top byte, blue in the lowest; each byte is
        /// divided by 255.
        /// </summary>
        public Color(uint argb)
            : this(((argb >> 16) & 0xFF) / 255f, ((argb >> 8) & 0xFF) / 255f, (argb & 0xFF) / 255f, (argb >> 24) / 255f)
        {
        }
    }
}
