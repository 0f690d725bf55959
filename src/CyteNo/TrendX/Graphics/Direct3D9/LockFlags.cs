namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How a resource is locked (D3DLOCK).
    /// </summary>
    [System.Flags]
    public enum LockFlags : uint
    {
        Discard = 0x2000
    }
}
