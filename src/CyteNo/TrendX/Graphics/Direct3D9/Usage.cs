namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How a resource is used (D3DUSAGE).
    /// </summary>
    [System.Flags]
    public enum Usage : uint
    {
        None = 0,
        RenderTarget = 0x1,
        WriteOnly = 0x8,
        Dynamic = 0x200,
        AutoGenerateMipMap = 0x400
    }
}
