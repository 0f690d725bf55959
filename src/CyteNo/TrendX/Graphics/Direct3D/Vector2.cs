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

        /// <summary>
        /// The length of the vector.
        /// </summary>
        public float Length
        {
            get { return (float)System.Math.Sqrt(this.X * this.X + this.Y * this.Y); }
        }

        public static Vector2 operator +(Vector2 left, Vector2 right)
        {
            return new Vector2(left.X + right.X, left.Y + right.Y);
        }

        public static Vector2 operator -(Vector2 left, Vector2 right)
        {
            return new Vector2(left.X - right.X, left.Y - right.Y);
        }

        public static Vector2 operator -(Vector2 value)
        {
            return new Vector2(-value.X, -value.Y);
        }

        public static Vector2 operator /(Vector2 value, float scale)
        {
            return new Vector2(value.X / scale, value.Y / scale);
        }
    }
}
