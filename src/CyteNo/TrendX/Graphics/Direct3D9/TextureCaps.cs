namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What textures a device takes (D3DPTEXTURECAPS).
    /// </summary>
    [System.Flags]
    public enum TextureCaps : uint
    {
        Pow2 = 0x2
    }
}
