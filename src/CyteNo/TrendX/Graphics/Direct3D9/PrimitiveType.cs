namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What the vertices of a draw call make (D3DPRIMITIVETYPE).
    /// </summary>
    public enum PrimitiveType : uint
    {
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
        TriangleFan = 6
    }
}
