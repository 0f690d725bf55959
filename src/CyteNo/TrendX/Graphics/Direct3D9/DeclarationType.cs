namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The data type of a vertex element (D3DDECLTYPE).
    /// </summary>
    public enum DeclarationType : byte
    {
        Float2 = 1,
        Float3 = 2
    }
}
