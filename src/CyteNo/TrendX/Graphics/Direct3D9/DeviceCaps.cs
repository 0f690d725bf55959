namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// What a device can do (D3DDEVCAPS).
    /// </summary>
    [System.Flags]
    public enum DeviceCaps : uint
    {
        HWTransformAndLight = 0x10000,
        PureDevice = 0x100000
    }
}
