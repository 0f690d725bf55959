namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How an image is filtered when copied or scaled (D3DX_FILTER).
    /// </summary>
    [System.Flags]
    public enum Filter : uint
    {
        None = 1,
        Triangle = 4
    }
}
