namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// How a device is created (D3DCREATE).
    /// </summary>
    [System.Flags]
    public enum CreateFlags : uint
    {
        FpuPreserve = 0x2,
        Multithreaded = 0x4,
        PureDevice = 0x10,
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40
    }
}
