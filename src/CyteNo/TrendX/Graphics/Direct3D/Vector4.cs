namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// A four-component single-precision vector as a device takes it (D3DXVECTOR4).
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }
    }
}
