namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// A 4x4 single-precision matrix for row vectors as a device takes it (D3DXMATRIX): Mrc is
    /// row r, column c, and the translation is in row 4.
    /// </summary>
    public struct Matrix
    {
        public float M11;
        public float M12;
        public float M13;
        public float M14;
        public float M21;
        public float M22;
        public float M23;
        public float M24;
        public float M31;
        public float M32;
        public float M33;
        public float M34;
        public float M41;
        public float M42;
        public float M43;
        public float M44;
    }
}
