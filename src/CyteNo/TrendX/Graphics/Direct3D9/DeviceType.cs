namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The kind of device (D3DDEVTYPE).
    /// </summary>
    public enum DeviceType : uint
    {
        Hardware = 1
    }
}
