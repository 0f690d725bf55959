namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What a vertex element is for (D3DDECLUSAGE).
    /// </summary>
    public enum DeclarationUsage : byte
    {
        Position = 0,
        Normal = 3,
        TextureCoordinate = 5
    }
}
