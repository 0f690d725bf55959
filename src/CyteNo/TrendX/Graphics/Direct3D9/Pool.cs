namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// Where a resource is kept (D3DPOOL).
    /// </summary>
    public enum Pool : uint
    {
        Default = 0,
        Managed = 1,
        SystemMemory = 2,
        Scratch = 3
    }
}
