namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What Device.Clear clears (D3DCLEAR).
    /// </summary>
    [System.Flags]
    public enum ClearFlags : uint
    {
        Target = 0x1,
        ZBuffer = 0x2
    }
}
