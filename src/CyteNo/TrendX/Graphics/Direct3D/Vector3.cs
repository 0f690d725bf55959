namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// A three-component single-precision vector as a device takes it (D3DXVECTOR3).
    /// </summary>
    public struct Vector3
    {
        /// <summary>
        /// The size of a vector in bytes, the stride of a vertex buffer of them.
        /// </summary>
        public const uint Size = 12;

        public static readonly Vector3 Zero = new Vector3();

        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
