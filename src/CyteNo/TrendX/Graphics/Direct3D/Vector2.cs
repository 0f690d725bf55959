namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// A two-component single-precision vector as a device takes it (D3DXVECTOR2).
    /// </summary>
    public struct Vector2
    {
        /// <summary>
        /// The size of a vector in bytes, the stride of a vertex buffer of them.
        /// </summary>
        public const uint Size = 8;

        public static readonly Vector2 Zero = new Vector2();

        public static readonly Vector2 UnitY = new Vector2(0f, 1f);

        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
